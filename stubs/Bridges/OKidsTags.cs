// Stand-in for the OKidsTags analytics tag SDK: Init sets up nothing; nothing is sent.
public static class OKidsTags
{
    public static void Init()
    {
    }
}
