namespace SafetyInspection.ViewModels
{
    public class SubCategoryItemViewModel
    {
    }
}
