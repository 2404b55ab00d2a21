/*
 * Defines a product enumeration with explicit gaps: Inspections is 0, PrecipAlert 2, Training
 * through Scan continue from 3 to 7, and Forms is 9.
 */
namespace BrilaRio.Services.EHS
{
    public class Enums
    {
        public enum Product
        {
            Inspections
            , PrecipAlert = 2
            , Training
            , Jsa
            , Observations
            , Incidents
            , Scan
            , Forms = 9
        }

    }
}
