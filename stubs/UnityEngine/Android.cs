// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject). There is no Java VM
// here: the code only reaches these on Android, which this engine never is, so every call throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public T GetStatic<T>(string fieldName)
        {
            throw new NotSupportedException("No Java VM: GetStatic " + fieldName);
        }

        public void Call(string methodName)
        {
            throw new NotSupportedException("No Java VM: Call " + methodName);
        }

        public T Call<T>(string methodName)
        {
            throw new NotSupportedException("No Java VM: Call " + methodName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
