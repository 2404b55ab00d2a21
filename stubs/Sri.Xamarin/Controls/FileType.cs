// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): kinds of files the app stores.
namespace Sri.Xamarin.Controls
{
    public enum FileType
    {
        Photo,
        Signature,
        Pdf
    }
}
