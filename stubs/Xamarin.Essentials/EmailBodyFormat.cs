// Stand-in for Xamarin.Essentials' EmailBodyFormat: how a mail draft's body is written.
namespace Xamarin.Essentials
{
    public enum EmailBodyFormat
    {
        PlainText
    }
}
