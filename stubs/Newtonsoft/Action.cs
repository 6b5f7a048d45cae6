// Stand-in for Newtonsoft.Json.Serialization.Action<T1,T2> (Json.NET's .NET 2.0 build only): a two-argument callback.
namespace Newtonsoft.Json.Serialization
{
    public delegate void Action<T1, T2>(T1 arg1, T2 arg2);
}
