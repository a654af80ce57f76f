/*
 * Bindable wrapper for one deflection point whose TravelDistance and NewValue setters push each
 * change into WrappedDeflectionPoint. The constructor copies the point's values in, and later
 * edits flow back to the point. Wrappers compare against a raw point and test equality with each
 * other by value.
 */
using System;
using JalraLia.NET.Common.ViewModel.BindableBase;
using MiraRen;

namespace XBEliteWPF.Utils.Wrappers
{
    public class JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper : ZBindableBase, IComparable<JALRALIA_HID_STICK_DEFLECTION_POINT>, IEquatable<JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper>
    {
        /// <summary>
        /// Point that the setters write into; the parameterless constructor leaves it at its
        /// default.
        /// </summary>
        public JALRALIA_HID_STICK_DEFLECTION_POINT WrappedDeflectionPoint;

        private UInt16 _travelDistance = default(UInt16);
        public UInt16 TravelDistance
        {
            get => _travelDistance;
            set
            {
                // The wrapped point is written when SetProperty reports a change; an assignment it
                // rejects leaves the wrapped point as is.
                if (SetProperty(ref _travelDistance, value))
                {
                    WrappedDeflectionPoint.TravelDistance = value;
                }
            }
        }

        private UInt16 _newValue = default(UInt16);
        public UInt16 NewValue
        {
            get => _newValue;
            set
            {
                if (SetProperty(ref _newValue, value))
                {
                    WrappedDeflectionPoint.NewValue = value;
                }
            }
        }

        public JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper()
        {
        }

        public JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper(JALRALIA_HID_STICK_DEFLECTION_POINT wrapItem)
        {
            this.WrappedDeflectionPoint = wrapItem;
            
            this.TravelDistance = WrappedDeflectionPoint.TravelDistance;
            this.NewValue = WrappedDeflectionPoint.NewValue;
        }

        /// <summary>
        /// Returns -1 if either field is smaller than the other point's, otherwise 1 if either is
        /// larger. For example, travel 10 and value 50 against travel 20 and value 40 gives -1,
        /// because the first test already matches.
        /// </summary>
        public int CompareTo(JALRALIA_HID_STICK_DEFLECTION_POINT other)
        {
            if ((this.TravelDistance < other.TravelDistance) ||
                (this.NewValue < other.NewValue))
            {
                return -1;
            }

            if ((this.TravelDistance > other.TravelDistance) ||
                (this.NewValue > other.NewValue))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Two null wrappers count as equal. Otherwise both fields are compared as nullable ints,
        /// so a null wrapper never equals a non-null one.
        /// </summary>
        public bool Equals(JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper x, JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper y)
        {
            if (((object) x != null) || ((object) y != null))
            {
                return ((int?) x?.NewValue == (int?) y?.NewValue) && ((int?) x?.TravelDistance == (int?) y?.TravelDistance);
            }

            return true;
        }

        public bool Equals(JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper other)
        {
            return Equals(this, other);
        }
    }
}
