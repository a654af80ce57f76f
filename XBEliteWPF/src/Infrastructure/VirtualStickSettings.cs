/*
 * Holds bindable settings for one virtual stick, with paired X and Y values for deflection, speed,
 * acceleration and multiplier. While IsRadial is true, the setter of each X value also writes its
 * Y counterpart, so both axes stay equal. Turning IsRadial on copies the current X values onto Y.
 * The constructor and IsVirtualStickSettingsNonDefault share the same default numbers, so changing
 * a default means editing both places.
 */
using JalraLia.NET.Common.Localization;
using XBEliteWPF.Enums;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure
{
    public class VirtualStickSettings : ZBindable
    {

        #region Fields

        private bool _isRadial;
        private uint _initialDeflection;
        private uint _initialDeflectionY;
        private uint _maxDeflection;
        private uint _maxDeflectionY;
        private uint _initialSpeed;
        private uint _initialSpeedY;
        private uint _acceleration;
        private uint _accelerationY;
        private uint _multiplierX;
        private uint _multiplierY;
        private ShiftModificatorNum? _shiftModificatorNum;

        #endregion

        /// <summary>
        /// Stick is a plain auto-property that raises no change notification. Label is derived from
        /// it, so changing Stick after binding does not refresh a bound Label.
        /// </summary>
        public Stick Stick { get; set; }

        public bool IsRadial
        {
            get => this._isRadial;
            set
            {
                // SetProperty returns true only when the value actually changes, so the copy runs
                // only on a real switch. Turning radial off leaves Y as it was, so it starts equal
                // to X. For example, with InitialDeflection 9000 and InitialDeflectionY 5000,
                // setting IsRadial to true makes InitialDeflectionY 9000.
                if (SetProperty(ref _isRadial, value))
                {
                    if (value)
                    {
                        InitialDeflectionY = InitialDeflection;
                        MaxDeflectionY = MaxDeflection;
                        InitialSpeedY = InitialSpeed;
                        AccelerationY = Acceleration;
                        MultiplierY = MultiplierX;
                    }
                }
            }
        }

        public uint InitialDeflection
        {
            get => this._initialDeflection;
            set
            {
                if (SetProperty(ref _initialDeflection, value))
                {
                    // The value goes through the Y property rather than the field, so bindings on
                    // the Y value are notified too. In non-radial mode the two axes are
                    // independent.
                    if (IsRadial)
                    {
                        InitialDeflectionY = value;
                    }
                }
            }
        }

        /// <summary>
        /// The Y setters never check IsRadial. Setting a Y value directly in radial mode leaves the
        /// axes unequal until the matching X value next changes.
        /// </summary>
        public uint InitialDeflectionY
        {
            get => this._initialDeflectionY;
            set
            {
                SetProperty(ref _initialDeflectionY, value);
            }
        }

        public uint MaxDeflection
        {
            get => this._maxDeflection;
            set
            {
                if (SetProperty(ref _maxDeflection, value))
                {
                    if (IsRadial)
                    {
                        MaxDeflectionY = value;
                    }
                }
            }
        }

        public uint MaxDeflectionY
        {
            get => this._maxDeflectionY;
            set
            {
                SetProperty(ref _maxDeflectionY, value);
            }
        }

        public uint InitialSpeed
        {
            get => this._initialSpeed;
            set
            {
                if (SetProperty(ref _initialSpeed, value))
                {
                    if (IsRadial)
                    {
                        InitialSpeedY = value;
                    }
                }
            }
        }

        public uint InitialSpeedY
        {
            get => this._initialSpeedY;
            set
            {
                SetProperty(ref _initialSpeedY, value);
            }
        }

        public uint Acceleration
        {
            get => this._acceleration;
            set
            {
                if (SetProperty(ref _acceleration, value))
                {
                    if (IsRadial)
                    {
                        AccelerationY = value;
                    }
                }
            }
        }

        public uint AccelerationY
        {
            get => this._accelerationY;
            set
            {
                SetProperty(ref _accelerationY, value);
            }
        }

        public uint MultiplierX
        {
            get => this._multiplierX;
            set
            {
                if (SetProperty(ref _multiplierX, value))
                {
                    if (IsRadial)
                    {
                        MultiplierY = value;
                    }
                }
            }
        }

        public uint MultiplierY
        {
            get => this._multiplierY;
            set
            {
                SetProperty(ref _multiplierY, value);
            }
        }

        /// <summary>
        /// Localized string id 11268 is used for Stick.Left and 11269 for any other Stick value.
        /// </summary>
        public string Label => DTLocalization.GetString(Stick == Stick.Left ? 11268 : 11269);

        public VirtualStickSettings(Stick stick, ShiftModificatorNum? shiftModificatorNum)
        {
            Stick = stick;
            _shiftModificatorNum = shiftModificatorNum;

            // Fields are set directly rather than through properties, so construction raises no
            // notifications and triggers no mirroring. The defaults are symmetric across X and Y,
            // which is consistent with starting in radial mode.
            _isRadial = true;
            _initialDeflection = 7000;
            _initialDeflectionY = 7000;
            _maxDeflection = 32768;
            _maxDeflectionY = 32768;
            _initialSpeed = 8;
            _initialSpeedY = 8;
            _acceleration = 1;
            _accelerationY = 1;
            _multiplierX = 1;
            _multiplierY = 1;
        }

        public bool IsVirtualStickSettingsNonDefault()
        {
            // Every X and Y field is compared against the constructor defaults, and a single
            // difference is enough to return true. For example, MultiplierY 2 with everything else
            // at its default gives true. IsRadial and Stick do not take part in this check.
            if(_initialDeflection != 7000 || _initialDeflectionY != 7000 || _maxDeflection != 32768 || _maxDeflectionY != 32768 || _initialSpeed != 8 || _initialSpeedY != 8 || _acceleration != 1 || _accelerationY != 1 || _multiplierX != 1 || _multiplierY != 1)
            {
                return true;
            }

            return false;
        }
    }
}
