// Stand-in for JArray.GetItem(int), which Newtonsoft.Json declares but does not make public.
namespace Newtonsoft.Json.Linq
{
    public static class JArrayExtensions
    {
        public static JToken GetItem(this JArray a, int i) => a[i];
    }
}
