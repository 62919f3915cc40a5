// Stand-in for the Google Play services API status type: empty, only so the Result interface
// compiles.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
