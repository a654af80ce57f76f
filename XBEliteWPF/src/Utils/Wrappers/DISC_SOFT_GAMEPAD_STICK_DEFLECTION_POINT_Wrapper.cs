/*
 * Bindable view of one deflection point. Each changed TravelDistance or NewValue is mirrored into
 * the wrapped struct field, so the struct stays in step with edits. It can be cloned, compared
 * with a raw point, and tested for equality on both values.
 */
using System;
using JalraLia.NET.Common.ViewModel.BindableBase;
using BelsaZo;

namespace XBEliteWPF.Utils.Wrappers
{
    public class DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper : ZBindableBase,
        IComparable<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>,
        IEquatable<DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper>
    {
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT WrappedDeflectionPoint;

        private ushort _travelDistance;

        public ushort TravelDistance
        {
            get { return _travelDistance; }
            set
            {
                // The struct is written only when SetProperty reports a change, so setting the
                // same value again leaves it untouched.
                if (SetProperty(ref _travelDistance, value, nameof(TravelDistance)))
                    WrappedDeflectionPoint.TravelDistance = value;
            }
        }

        private ushort _newValue;

        public ushort NewValue
        {
            get { return _newValue; }
            set
            {
                if (SetProperty(ref _newValue, value, nameof(NewValue)))
                    WrappedDeflectionPoint.NewValue = value;
            }
        }

        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper() { }

        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT wrapItem)
        {
            WrappedDeflectionPoint = wrapItem;
            TravelDistance = WrappedDeflectionPoint.TravelDistance;
            NewValue = WrappedDeflectionPoint.NewValue;
        }

        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper Clone()
        {
            DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper ret = new DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper();
            // The clone starts from a zeroed struct and takes its values from this wrapper's
            // struct, not its backing fields. The setters then carry them into the clone's struct.
            ret.WrappedDeflectionPoint = default(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT);
            ret.TravelDistance = WrappedDeflectionPoint.TravelDistance;
            ret.NewValue = WrappedDeflectionPoint.NewValue;
            return ret;
        }

        public int CompareTo(JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT other)
        {
            // A lower value in either field yields -1 before any higher value is checked. For
            // example, (10, 50) against (20, 40) gives -1; 0 comes only when both fields match.
            if (TravelDistance < other.TravelDistance || NewValue < other.NewValue)
                return -1;
            if (TravelDistance > other.TravelDistance || NewValue > other.NewValue)
                return 1;
            return 0;
        }

        public bool Equals(DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper x, DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper y)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
                return true;
            // Nullable comparison: one null and one non-null wrapper compare unequal; two nulls
            // were handled above.
            return x?.NewValue == y?.NewValue && x?.TravelDistance == y?.TravelDistance;
        }

        public bool Equals(DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper other)
        {
            return Equals(this, other);
        }
    }
}
