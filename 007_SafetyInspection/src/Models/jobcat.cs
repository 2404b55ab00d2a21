/*
 * jobcat adds two read-only display values to its data: CatSatusImg maps the flag i to a checkbox
 * image, and BackgroundColor highlights the row whose j and c match the "SelectedCatId"
 * preference. jobcatDownload repeats the data fields and nests its subcategories.
 */
using System;
using System.Collections.Generic;

namespace SafetyInspection.Models
{
    public class jobcat
    {
        public int mj { get; set; }
        public int jc { get; set; }
        public string n { get; set; }
        public string r { get; set; }
        public int j { get; set; }
        public int c { get; set; }
        public string m { get; set; }
        public string i { get; set; } //flag
        public int t { get; set; } //total of subs in cat
     
        public string CatSatusImg
        { get { return GetCatStatus(i); } }

        /// <summary>
        /// Only "N", "P", "G" and "E" get their own image; null or any other value falls back to
        /// the "N" image, so "X" gives catchkbox_N.png.
        /// </summary>
        private string GetCatStatus(String status)
        {
            if (status == "N") { return "catchkbox_N.png"; }
            if (status == "P") { return "catchkbox_P.png"; }
            if (status == "G") { return "catchkbox_G.png"; }
            if (status == "E") { return "catchkbox_E.png"; }

            return "catchkbox_N.png";
        }

        public string BackgroundColor
        { get { return GetBackgroundColor(j, c); } }

        private string GetBackgroundColor(int j, int c)
        {
            // The preference holds "j~c", so a row with j = 12 and c = 3 matches "12~3"; with no
            // preference set, the default "0~0" highlights a row with j = 0 and c = 0.
            if (Xamarin.Essentials.Preferences.Get("SelectedCatId", "0~0") == j.ToString() + "~" + c.ToString())
            { return "Silver"; }

            return "White";
        }
    }

    //single ws call
    public class jobcatDownload
    {
        public int mj { get; set; } //multi job id
        public int jc { get; set; }
        public string n { get; set; }
        public string r { get; set; }
        public int j { get; set; }
        public int c { get; set; }
        public string m { get; set; }
        public string i { get; set; }
        public int t { get; set; } //total of subs in cat
        public System.Collections.Generic.List<wsJobsubcat> subCats { get; set; }
    }
}
