// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the checkbox list of the safety
// checklist sign-up page (a CheckboxList).
namespace Sri.Xamarin.Controls
{
    public class SafetyChecklistCheckboxList : CheckboxList
    {
    }
}
