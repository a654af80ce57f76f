/*
 * Bindable wrapper around a stick deflection curve. It holds the horizontal and vertical points as
 * arrays of point wrappers, so each point can be edited through binding. Both arrays start with
 * four empty slots, and the converting constructor fills them from the wrapped structure.
 */
using JalraLia.NET.Common.ViewModel.BindableBase;
using MiraRen;

namespace XBEliteWPF.Utils.Wrappers
{
    public class JALRALIA_HID_STICK_DEFLECTION_NPROPCHANGE : ZBindableBase
    {
        private JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper[] _horizontalPoint =
            new JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper[4];
        public JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper[] HorizontalPoint
        {
            get => _horizontalPoint;
            set => SetProperty(ref _horizontalPoint, value);
        }


        private JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper[] _verticalPoint =
            new JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper[4];

        public JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper[] VerticalPoint
        {
            get => _verticalPoint;
            set => SetProperty(ref _verticalPoint, value);
        }

        public JALRALIA_HID_STICK_DEFLECTION_NPROPCHANGE()
        {

        }

        public JALRALIA_HID_STICK_DEFLECTION_NPROPCHANGE(JALRALIA_HID_STICK_DEFLECTION wrapItem)
        {
            // Elements are written through the getter into the preallocated arrays, so no
            // property-change notification fires here. The source arrays must hold at most four
            // points, or indexing past slot 3 throws IndexOutOfRangeException.
            for (int i = 0; i < wrapItem.HorizontalPoint.Length; i++)            
            {
                HorizontalPoint[i] =
                    new JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper(wrapItem.HorizontalPoint[i]);
            }
            for (int i = 0; i < wrapItem.VerticalPoint.Length; i++)
            {
                VerticalPoint[i] =
                    new JALRALIA_HID_STICK_DEFLECTION_POINT_Wrapper(wrapItem.VerticalPoint[i]);
            }
        }


    }
}
