// Stand-in for TapsellPlusSDK.TapsellError (Tapsell Plus Unity SDK): why an ad request or show failed.
namespace TapsellPlusSDK
{
    public class TapsellError
    {
        public string message;
    }
}
