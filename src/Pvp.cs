/*
 * Holds the settings of one photovoltaic array as plain properties that
 * ReadConfig.readPvpFromLibrary fills from the library XML. A child element missing from the file
 * leaves whatever value the constructor set. The constructor fills three option lists and makes
 * the first entry of each the current PType, CDirection and OutDirection. The current value is
 * stored as the label text itself, and nothing ties it to the list afterwards. Name and FamilyName
 * prefer a selected Revit FamilySymbol over their stored text, and DisPlayName joins the two. No
 * property raises a change event; only the ObservableCollection instances notify when their items
 * change.
 */
using Autodesk.Revit.DB.Structure;
using System.Collections.ObjectModel;

namespace PridaLor
{
    class Pvp
    {
        private string pType;
        private string name;
        private string familyName;
        /// <summary>
        /// When non-null, this overrides name and familyName in their getters. The stored fields
        /// are kept, so they come back once the symbol is set to null again.
        /// </summary>
        private Autodesk.Revit.DB.FamilySymbol selectedFamilySymbol;

        private double w;
        private double l;
        /// <summary>
        /// The constructor leaves this null. The reader sets it only for an array that has a
        /// PComponent element, and then to either a matched component or a new default one.
        /// </summary>
        private PvpComponent pComponent;
        /// <summary>
        /// Backs CNumberPerColumn.
        /// </summary>
        private int cNumberPerColumnn;
        private int cNumberPerRow;
        private double lateralClearance;
        private double longitudinalGap;  
        private int numberOfStringsPerLine;
        private int numberOfStringsPerColumn;
        private string cDirection;
        private string outDirection;

        /// <summary>
        /// These initializers create empty lists, which the constructor immediately replaces
        /// through the properties.
        /// </summary>
        private ObservableCollection<string> cDirections = new ObservableCollection<string>();
        private ObservableCollection<string> outDirections = new ObservableCollection<string>();
        private ObservableCollection<string> pTypes = new ObservableCollection<string>();
        
        public Pvp()
        {
            // Each list is assigned through its property, so the [0] lookups below read these new
            // lists and not the empty ones from the field initializers.
            CDirections = new ObservableCollection<string>() { "竖向布置", "横向布置" };
            OutDirections = new ObservableCollection<string>() { "同侧出线", "+两侧出线-（西正东负）", "-两侧出线+（东正西负）" };
            PTypes = new ObservableCollection<string> { "DirecShape(Face)","DirectShape(Solid)" ,"Family"};
            // The defaults are the first label of each list. A value read from the library later
            // overwrites them with whatever text the file holds, even text that is not in these
            // lists.
            CDirection = CDirections[0];
            OutDirection = OutDirections[0];
            // PType defaults to the first PTypes entry until a PType element in the library
            // replaces it.
            PType = PTypes[0];
        }
        public string PType
        {
            get
            {
                return pType;
            }

            set
            {
                pType = value;
            }
        }

        public string Name
        {
            get
            {
                // Once a symbol is chosen, the getter returns the symbol's name and ignores
                // anything set through the setter, although the setter still writes the field.
                if (SelectedFamilySymbol != null)
                    return SelectedFamilySymbol.Name;
                else
                    return name;
            }

            set
            {
                name = value;
            }
        }

        public string FamilyName
        {
            get
            {
                // This follows the same rule as Name: the symbol's FamilyName wins over the stored
                // text whenever a symbol is selected.
                if (SelectedFamilySymbol != null)
                    return SelectedFamilySymbol.FamilyName;
                else
                    return familyName;
            }

            set
            {
                familyName = value;
            }
        }
        public Autodesk.Revit.DB.FamilySymbol SelectedFamilySymbol
        {
            get
            {
                return selectedFamilySymbol;
            }

            set
            {
                selectedFamilySymbol = value;
            }
        }

        public string DisPlayName
        {
            get
            {
                // Joins family and type with a single backslash, so FamilyName "Panel" and Name
                // "P1" give Panel\P1. With both null the result is just "\", because string
                // concatenation treats null as empty.
                return FamilyName + "\\" + Name;
            }
        }
        public double W
        {
            get
            {
                return w;
            }

            set
            {
                w = value;
            }
        }

        public double L
        {
            get
            {
                return l;
            }

            set
            {
                l = value;
            }
        }

        public PvpComponent PComponent
        {
            get
            {
                return pComponent;
            }

            set
            {
                pComponent = value;
            }
        }

        public int CNumberPerColumn
        {
            get
            {
                return cNumberPerColumnn;
            }

            set
            {
                cNumberPerColumnn = value;
            }
        }

        public int CNumberPerRow
        {
            get
            {
                return cNumberPerRow;
            }

            set
            {
                cNumberPerRow = value;
            }
        }

        public double LateralClearance
        {
            get
            {
                return lateralClearance;
            }

            set
            {
                lateralClearance = value;
            }
        }

        public double LongitudinalGap
        {
            get
            {
                return longitudinalGap;
            }

            set
            {
                longitudinalGap = value;
            }
        }
        
        public int NumberOfStringsPerLine
        {
            get
            {
                return numberOfStringsPerLine;
            }

            set
            {
                numberOfStringsPerLine = value;
            }
        }

        public int NumberOfStringsPerColumn
        {
            get
            {
                return numberOfStringsPerColumn;
            }

            set
            {
                numberOfStringsPerColumn = value;
            }
        }

        public string CDirection
        {
            get
            {
                return cDirection;
            }

            set
            {
                cDirection = value;
            }
        }

        public string OutDirection
        {
            get
            {
                return outDirection;
            }

            set
            {
                outDirection = value;
            }
        }

        /// <summary>
        /// The setter swaps the whole list instance. A bound view only sees the new list if it
        /// reads the property again, since no change event fires here.
        /// </summary>
        public ObservableCollection<string> CDirections
        {
            get
            {
                return cDirections;
            }

            set
            {
                cDirections = value;
            }
        }

        public ObservableCollection<string> OutDirections
        {
            get
            {
                return outDirections;
            }

            set
            {
                outDirections = value;
            }
        }

        public ObservableCollection<string> PTypes
        {
            get
            {
                return pTypes;
            }

            set
            {
                pTypes = value;
            }
        }
    }
}
