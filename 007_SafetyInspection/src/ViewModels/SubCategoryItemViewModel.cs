/*
 * Wraps one subCatDisplay row so the checklist can edit it in place. The constructor's commands
 * write straight into the shared Item. Every edit ends in Changed, which marks the parent
 * InspectSubCatViewModel as changed and refreshes all computed properties. Single items keep one
 * answer in i, with yb and nb mirroring it. Counter items keep their counts as strings in p and f,
 * copied into pc and fc.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SafetyInspection.Models;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// One checklist row of InspectSubCatPage over its subCatDisplay: yes/no (i = "P"/"F", yb/nb
    /// "on"/"off") for single items, safe/unsafe counters (p/f) for multi-select items (m = 1), and
    /// the tap that opens the item's details.
    /// </summary>
    public class SubCategoryItemViewModel : INotifyPropertyChanged
    {
        private readonly InspectSubCatViewModel _Parent;

        public SubCategoryItemViewModel(subCatDisplay item, InspectSubCatViewModel parent)
        {
            Item = item;
            _Parent = parent;
            YesCommand = new Command(() => SetAnswer("P"));
            NoCommand = new Command(() => SetAnswer("F"));
            SafePlusCommand = new Command(() => Count(true, 1));
            SafeMinusCommand = new Command(() => Count(true, -1));
            UnSafePlusCommand = new Command(() => Count(false, 1));
            UnSafeMinusCommand = new Command(() => Count(false, -1));
            DetailsCommand = new Command(async () => await _Parent.OpenDetails(this));
        }

        public subCatDisplay Item { get; private set; }

        public Command YesCommand { get; }
        public Command NoCommand { get; }
        public Command SafePlusCommand { get; }
        public Command SafeMinusCommand { get; }
        public Command UnSafePlusCommand { get; }
        public Command UnSafeMinusCommand { get; }
        public Command DetailsCommand { get; }

        public string name => Item.n;
        /// <summary>
        /// A null ii or "0" shows nothing; an ii of "2" shows "#2".
        /// </summary>
        public string instance => Item.ii != null && Item.ii != "0" ? "#" + Item.ii : "";
        public bool IsCheckMark => Item.m != "1";
        public bool IsCounter => Item.m == "1";
        /// <summary>
        /// A row turns pink when answered F or when the unsafe count parses above zero; an
        /// unparsable f counts as 0 and leaves the row white.
        /// </summary>
        public Color backgroundColor => Item.i == "F" || ToInt(Item.f) > 0 ? Color.FromHex("#FFE0E0") : Color.White;
        public string YesSatusImg => Item.i == "P" ? "yes_active.png" : "yes_inactive.png";
        public string NoSatusImg => Item.i == "F" ? "no_active.png" : "no_inactive.png";
        public string MoreDetailsImg => "more_details.png";
        public string p => Item.p;
        public string f => Item.f;
        public string SafeMinusImg => "minus.png";
        public string SafePlusImg => "plus.png";
        public string UnSafeMinusImg => "minus.png";
        public string UnSafePlusImg => "plus.png";
        public Color SafeFontColor => ToInt(Item.p) > 0 ? Color.Green : Color.Black;
        public Color UnSafeFontColor => ToInt(Item.f) > 0 ? Color.Red : Color.Black;

        /// <summary>Tapping the chosen answer again clears it.</summary>
        public void SetAnswer(string answer)
        {
            if (Item.i == answer)
            {
                // Clearing sets i to an empty string with both flags off, so neither image is
                // active.
                Item.i = "";
                Item.yb = "off";
                Item.nb = "off";
            }
            else
            {
                Item.i = answer;
                // Exactly one flag is on for "P" or "F"; any other answer string turns both off.
                Item.yb = answer == "P" ? "on" : "off";
                Item.nb = answer == "F" ? "on" : "off";
            }
            Changed();
        }

        private void Count(bool safe, int step)
        {
            // A missing or unparsable count starts at 0. Minus on "0" gives -1, which is ignored,
            // so counts never go negative; plus on "3" stores "4".
            var value = ToInt(safe ? Item.p : Item.f) + step;
            if (value < 0)
            {
                return;
            }
            if (safe)
            {
                Item.p = value.ToString();
                // pc and fc are kept equal to p and f after each change.
                Item.pc = Item.p;
            }
            else
            {
                Item.f = value.ToString();
                Item.fc = Item.f;
            }
            Changed();
        }

        /// <summary>Takes the item the detail page changed and shows its state.</summary>
        public void Replace(subCatDisplay item)
        {
            // The reference is swapped rather than the fields copied, so later commands write to
            // the new object.
            Item = item;
            Changed();
        }

        private static int ToInt(string value) => int.TryParse(value, out var number) ? number : 0;

        private void Changed()
        {
            _Parent.IsChanged = true;
            // A null property name tells bindings that every property may have changed, which
            // covers the derived images, colours and counts.
            OnPropertyChanged(null);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
