/*
 * Bindable copy of a stick deflection curve: HorizontalPoint and VerticalPoint each hold four
 * point wrappers built from the matching arrays of the underlying struct. Clone makes a
 * point-by-point deep copy. The three Is* checks rebuild a struct from this object through XBUtils
 * and let XBUtils judge it.
 */
using JalraLia.NET.Common.ViewModel.BindableBase;
using BelsaZo;
using XBEliteWPF.Utils.XBUtil;

namespace XBEliteWPF.Utils.Wrappers
{
    public class DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE : ZBindableBase
    {
        private DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] _horizontalPoint = new DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[4];

        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] HorizontalPoint
        {
            get { return _horizontalPoint; }
            set { SetProperty(ref _horizontalPoint, value, nameof(HorizontalPoint)); }
        }

        private DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] _verticalPoint = new DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[4];

        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper[] VerticalPoint
        {
            get { return _verticalPoint; }
            set { SetProperty(ref _verticalPoint, value, nameof(VerticalPoint)); }
        }

        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE() { }

        /// <summary>
        /// The target arrays have 4 slots, so the source arrays must not be longer. A shorter
        /// source leaves the remaining entries null.
        /// </summary>
        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(JALRALIA_GAMEPAD_STICK_DEFLECTION wrapItem)
        {
            for (int i = 0; i < wrapItem.HorizontalPoint.Length; i++)
            {
                HorizontalPoint[i] =
                    new DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper(wrapItem.HorizontalPoint[i]);
            }
            for (int i = 0; i < wrapItem.VerticalPoint.Length; i++)
            {
                VerticalPoint[i] =
                    new DISC_SOFT_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper(wrapItem.VerticalPoint[i]);
            }
        }

        /// <summary>
        /// Requires every element of both arrays to be set, as the wrapping constructor does for a
        /// four-point source. Each point is cloned, so the copy shares no wrapper with this one.
        /// </summary>
        public DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE Clone()
        {
            DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE ret = new DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE();
            for (int i = 0; i < HorizontalPoint.Length; i++)
                ret.HorizontalPoint[i] = HorizontalPoint[i].Clone();
            for (int i = 0; i < VerticalPoint.Length; i++)
                ret.VerticalPoint[i] = VerticalPoint[i].Clone();
            return ret;
        }

        /// <summary>
        /// Starts from a blank struct filled with the default stick curve, overlays this object's
        /// points, and asks whether the result is still the default. IsCustom runs the custom test
        /// on a struct built the same way.
        /// </summary>
        public bool IsDefault()
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION dssd = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetStickCurveDeflectionDefault(ref dssd);
            XBUtils.CopyStickDeflectionFromBinding(this, ref dssd);
            return XBUtils.IsStickCurveDeflectionDefault(ref dssd);
        }

        public bool IsCustom()
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION dssd = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetStickCurveDeflectionDefault(ref dssd);
            XBUtils.CopyStickDeflectionFromBinding(this, ref dssd);
            return XBUtils.IsStickCurveDeflectionCustom(ref dssd);
        }

        /// <summary>
        /// Same pattern as IsDefault, but the struct is seeded with the gyro default curve and
        /// judged by the gyro test.
        /// </summary>
        public bool IsGyroDefault()
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION dssd = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            XBUtils.SetGyroCurveDeflectionDefault(ref dssd);
            XBUtils.CopyStickDeflectionFromBinding(this, ref dssd);
            return XBUtils.IsGyroCurveDeflectionDefault(ref dssd);
        }
    }

}
