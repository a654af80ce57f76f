/*
 * Holds one thumbstick response preset as a bindable object: a name, a localizable display name, a
 * licensing flag and a deflection curve of four points, each mapping a travel distance to a new
 * output value. Both constructors write the same four points into separate horizontal and vertical
 * arrays. The read-only X1 to Y4 properties read only the horizontal points, so the Deflection
 * setter raises their change notifications along with its own. CheckEqualsForDeflection matches
 * another deflection against this preset by comparing horizontal points only.
 */
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Localization;
using XBEliteWPF.Utils.Wrappers;
using ZBindableBase = JalraLia.NET.Common.ViewModel.BindableBase.ZBindableBase;

namespace XBEliteWPF.Infrastructure.XBEliteService
{
    public class ThumbstickSensitivity : ZBindableBase
    {
        private string _name;
        private Localizable _localizedName;
        private bool _isLicensingDependant;
        private DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE _deflection;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public Localizable LocalizedName
        {
            get { return _localizedName; }
            set { SetProperty(ref _localizedName, value); }
        }

        public bool IsLicensingDependant
        {
            get { return _isLicensingDependant; }
            set { SetProperty(ref _isLicensingDependant, value); }
        }

        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE Deflection
        {
            get { return _deflection; }
            set
            {
                // SetProperty is used as a change test, so the eight derived names are raised only
                // when a different deflection is assigned; X1 to Y4 have no backing fields and
                // read through Deflection, so bindings would not refresh without these calls.
                if(SetProperty(ref _deflection, value))
                {
                    OnPropertyChanged("X1");
                    OnPropertyChanged("X2");
                    OnPropertyChanged("X3");
                    OnPropertyChanged("X4");
                    OnPropertyChanged("Y1");
                    OnPropertyChanged("Y2");
                    OnPropertyChanged("Y3");
                    OnPropertyChanged("Y4");
                }
            }
        }

        /// <summary>
        /// Each of the two given points is used twice, so (x1, y1, x2, y2) = (10, 20, 30, 40)
        /// yields the four points (10, 20), (10, 20), (30, 40), (30, 40).
        /// </summary>
        public ThumbstickSensitivity(string name, Localizable localizedName, ushort x1, ushort y1, ushort x2, ushort y2, bool isLicensingDependant = false)
            : this(name, localizedName, x1, y1, x1, y1, x2, y2, x2, y2, isLicensingDependant)
        { }

        public ThumbstickSensitivity(string name, Localizable localizedName, ushort x1, ushort y1, ushort x2, ushort y2, ushort x3, ushort y3, ushort x4, ushort y4, bool isLicensingDependant = false)
        {
            _name = name;
            _isLicensingDependant = isLicensingDependant;
            _localizedName = localizedName;
            // Assigning through the Deflection property instead of the field means the change
            // notifications for Deflection and X1 to Y4 also fire during construction.
            Deflection = new DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(new JALRALIA_GAMEPAD_STICK_DEFLECTION()
            {
                HorizontalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[]
                {
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        TravelDistance = x1,
                        NewValue = y1
                    },
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        TravelDistance = x2,
                        NewValue = y2
                    },
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        TravelDistance = x3,
                        NewValue = y3
                    },
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        TravelDistance = x4,
                        NewValue = y4
                    },
                },
                VerticalPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[]
                {
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        // The vertical axis gets the same values as the horizontal one in its own
                        // array; nothing in this class reads the vertical points.
                        TravelDistance = x1,
                        NewValue = y1
                    },
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        TravelDistance = x2,
                        NewValue = y2
                    },
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        TravelDistance = x3,
                        NewValue = y3
                    },
                    new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT()
                    {
                        TravelDistance = x4,
                        NewValue = y4
                    },
                }
            });
        }

        /// <summary>
        /// Returns the localized display text, so LocalizedName must be non-null before this is
        /// called.
        /// </summary>
        public override string ToString()
        {
            return LocalizedName.Value;
        }

        /// <summary>
        /// X1 to Y4 read horizontal points 0 to 3 and return them as double; the deflection must
        /// hold at least four horizontal points or these getters throw.
        /// </summary>
        public double X1
        {
            get { return Deflection.HorizontalPoint[0].TravelDistance; }
        }

        public double Y1
        {
            get { return Deflection.HorizontalPoint[0].NewValue; }
        }

        public double X2
        {
            get { return Deflection.HorizontalPoint[1].TravelDistance; }
        }

        public double Y2
        {
            get { return Deflection.HorizontalPoint[1].NewValue; }
        }

        public double X3
        {
            get { return Deflection.HorizontalPoint[2].TravelDistance; }
        }

        public double Y3
        {
            get { return Deflection.HorizontalPoint[2].NewValue; }
        }

        public double X4
        {
            get { return Deflection.HorizontalPoint[3].TravelDistance; }
        }

        public double Y4
        {
            get { return Deflection.HorizontalPoint[3].NewValue; }
        }

        /// <summary>
        /// A null argument gives false; otherwise the horizontal arrays must match in length, order
        /// and each element under the point type's default equality, and vertical points are
        /// ignored.
        /// </summary>
        public bool CheckEqualsForDeflection(DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE value)
        {
            if(value == null)
            {
                return false;
            }
            if(value.HorizontalPoint.SequenceEqual(Deflection.HorizontalPoint))
            {
                return true;
            }
            return false;
        }

        public bool IsCustom
        {
            // Compares the internal Name with an exact, case-sensitive string, not the localized
            // display text.
            get { return Name == "Custom"; }
        }
    }
}
