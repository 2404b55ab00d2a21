/*
 * Display row for one checklist item. It carries every answer field of subCatSync except pf, plus
 * extra text fields and the item's photos. All values are strings, so counts such as pc, fc, opc
 * and ofc need parsing before arithmetic, and a missing value is null.
 */
namespace SafetyInspection.Models
{
    public class subCatDisplay
    {
        /// <summary>
        /// Starts null because this class never creates the list, so check it before iterating or
        /// adding. Each Photo's own s decides its Assigned label.
        /// </summary>
        public System.Collections.Generic.List<Photo> Photos { get; set; }
        public string c { get; set; }
        public string cc { get; set; }
        public string cm { get; set; }
        public string f { get; set; }
        public string fc { get; set; }
        public string i { get; set; }
        public string ic { get; set; }
        public string ii { get; set; }
        public string im { get; set; }
        public string ip { get; set; }
        public string iv { get; set; }
        public string j { get; set; }
        public string jc { get; set; }
        public string jcid { get; set; }
        public string m { get; set; }
        public string n { get; set; }
        public string nb { get; set; }
        public string of { get; set; }
        public string ofc { get; set; }
        public string op { get; set; }
        public string opc { get; set; }
        public string p { get; set; }
        public string pc { get; set; }
        public string pi { get; set; }
        public string r { get; set; }
        public string rec { get; set; }
        public string s { get; set; }
        public string scl { get; set; }
        public string udfOne { get; set; }
        public string udfTwo { get; set; }
        public string yb { get; set; }
    }
}
