/*
 * Routes named events to subscribed receptor components: receptors register per event name, and
 * Notify calls OnNotification on each one registered under that name, in the order they were
 * added. The single manager is fetched as a module from AppFacade.
 */
using System.Collections.Generic;

namespace Zenlarel
{
    /// <summary>
    /// 接收器
    /// </summary>
    public class Receptor : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 接收通知 生命周期内执行
        /// </summary>
        public virtual void OnNotification(string p_event, params object[] p_data)
        {
        }
    }

    /// <summary>
    /// 接收器管理(通知、接收)
    /// </summary>
    public class ReceptorManager : Module
    {
        /// <summary>
        /// A list is created on the first subscription and dropped when it empties, so any key
        /// present here has at least one receptor.
        /// </summary>
        private Dictionary<string, List<Receptor>> m_Receptors = new Dictionary<string, List<Receptor>>();    //一个频道->多个接受者

        public static ReceptorManager Instance
        {
            get
            {
                return AppFacade.Instance.GetModule<ReceptorManager>();
            }
        }

        public void AddReceptor(string p_event, Receptor receptor)
        {
            List<Receptor> list = null;
            if (!m_Receptors.TryGetValue(p_event, out list))  //没有该频道
            {
                list = new List<Receptor>();
                m_Receptors.Add(p_event, list);
            }

            // Duplicates are not checked, so a receptor added twice receives each notification
            // twice, and one List.Remove drops only one of the copies.
            list.Add(receptor);
        }

        public void RemoveReceptor(string p_event, Receptor receptor)
        {
            List<Receptor> list = null;
            if (!m_Receptors.TryGetValue(p_event, out list))
            {
                return;
            }

            list.Remove(receptor);
            if (list.Count == 0)
            {
                m_Receptors.Remove(p_event);   //有人订阅再添加回来动态实现
            }
        }

        /// <summary>
        /// 广播通知
        /// </summary>
        public void Notify(string p_event, params object[] p_data)
        {
            List<Receptor> list = null;
            if (!m_Receptors.TryGetValue(p_event, out list))
            {
                // An event with no subscribers is ignored without error.
                return;
            }

            foreach (var item in list)
            {
                item.OnNotification(p_event, p_data);
            }
        }

        public void RemoveSelf()
        {
            AppFacade.Instance.RemoveModule(typeof(ReceptorManager).ToString());
        }
    }
}
