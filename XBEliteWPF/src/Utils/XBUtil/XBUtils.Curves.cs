/*
 * Builds, tests and copies the point arrays of stick and gyro deflection curves. Each preset holds
 * four values: the travel distance and new value of a first point, then of a second point.
 * CurvePoints expands a preset into the four-point layout used by both axes of a curve. The Set
 * methods write a preset into both axes, the Is methods compare both axes with an expanded preset,
 * and the Copy methods move points over from a binding or from another curve.
 */
using System.Linq;
using BelsaZo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Utils.Wrappers;

namespace XBEliteWPF.Utils.XBUtil
{
    public static partial class XBUtils
    {
        /// <summary>
        /// The stick curve presets of Constants, each given as two points: the default first, then
        /// delay, aggressive, instant and smooth.
        /// </summary>
        private static readonly ushort[][] StickCurvePresets =
        {
            new[] { Constants.StickDeflectionDefaultPoint1TravelDistance, Constants.StickDeflectionDefaultPoint1NewValue, Constants.StickDeflectionDefaultPoint2TravelDistance, Constants.StickDeflectionDefaultPoint2NewValue },
            new[] { Constants.StickDeflectionDelayPoint1TravelDistance, Constants.StickDeflectionDelayPoint1NewValue, Constants.StickDeflectionDelayPoint2TravelDistance, Constants.StickDeflectionDelayPoint2NewValue },
            new[] { Constants.StickDeflectionAggressivePoint1TravelDistance, Constants.StickDeflectionAggressivePoint1NewValue, Constants.StickDeflectionAggressivePoint2TravelDistance, Constants.StickDeflectionAggressivePoint2NewValue },
            new[] { Constants.StickDeflectionInstantPoint1TravelDistance, Constants.StickDeflectionInstantPoint1NewValue, Constants.StickDeflectionInstantPoint2TravelDistance, Constants.StickDeflectionInstantPoint2NewValue },
            new[] { Constants.StickDeflectionSmoothPoint1TravelDistance, Constants.StickDeflectionSmoothPoint1NewValue, Constants.StickDeflectionSmoothPoint2TravelDistance, Constants.StickDeflectionSmoothPoint2NewValue }
        };

        /// <summary>
        /// The gyro's default curve uses the same four-value layout as each stick preset, but it is
        /// not one of StickCurvePresets, so IsStickCurveDeflectionCustom does not test it.
        /// </summary>
        private static readonly ushort[] GyroCurveDefault =
        {
            Constants.GyroDeflectionDefaultPoint1TravelDistance, Constants.GyroDeflectionDefaultPoint1NewValue, Constants.GyroDeflectionDefaultPoint2TravelDistance, Constants.GyroDeflectionDefaultPoint2NewValue
        };

        /// <summary>
        /// A two-point curve in the four points of each axis, each point twice, as
        /// ThumbstickSensitivity expands its two-point presets: (a,b), (a,b), (c,d), (c,d).
        /// </summary>
        private static JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] CurvePoints(ushort[] preset)
        {
            // Index i reads preset[i] as the travel distance and preset[i + 1] as the new value,
            // so only indices 0 and 2 are read; for example, the preset {10, 20, 30, 40} gives the
            // points (10,20), (10,20), (30,40), (30,40).
            return new[] { 0, 0, 2, 2 }.Select(i => new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT() { TravelDistance = preset[i], NewValue = preset[i + 1] }).ToArray();
        }

        private static bool IsCurve(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection, ushort[] preset)
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] points = CurvePoints(preset);
            // Both axes must match the expanded preset element by element and in order; an axis
            // with a different number of points never matches.
            return deflection.HorizontalPoint.SequenceEqual(points) && deflection.VerticalPoint.SequenceEqual(points);
        }

        public static void SetStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            // CurvePoints runs once for each axis, so each axis gets its own array; with one
            // shared array, a later write to a horizontal point would also change the vertical
            // one.
            deflection.HorizontalPoint = CurvePoints(StickCurvePresets[0]);
            deflection.VerticalPoint = CurvePoints(StickCurvePresets[0]);
        }

        public static void SetGyroCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            // As with the stick default, each axis gets a separate array.
            deflection.HorizontalPoint = CurvePoints(GyroCurveDefault);
            deflection.VerticalPoint = CurvePoints(GyroCurveDefault);
        }

        public static bool IsStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            return IsCurve(ref deflection, StickCurvePresets[0]);
        }

        public static bool IsGyroCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            return IsCurve(ref deflection, GyroCurveDefault);
        }

        /// <summary>
        /// A curve none of the presets gives: its own points.
        /// </summary>
        public static bool IsStickCurveDeflectionCustom(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            // A match with any of the five stick presets makes the curve not custom.
            foreach (ushort[] preset in StickCurvePresets)
            {
                if (IsCurve(ref deflection, preset))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The binding's points over the curve; a point the binding does not hold keeps its value.
        /// </summary>
        public static void CopyStickDeflectionFromBinding(DISC_SOFT_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE binding, ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            // The loop stops at the shorter of the two arrays, so points beyond either length keep
            // their values; for example, with four points on each side and
            // binding.HorizontalPoint[1] null, points 0, 2 and 3 are copied and point 1 stays as
            // it was.
            for (int i = 0; i < binding.HorizontalPoint.Length && i < deflection.HorizontalPoint.Length; i++)
            {
                if (binding.HorizontalPoint[i] != null)
                {
                    deflection.HorizontalPoint[i] = binding.HorizontalPoint[i].WrappedDeflectionPoint;
                }
            }
            // The vertical axis follows the same rules, independently of the horizontal one.
            for (int i = 0; i < binding.VerticalPoint.Length && i < deflection.VerticalPoint.Length; i++)
            {
                if (binding.VerticalPoint[i] != null)
                {
                    deflection.VerticalPoint[i] = binding.VerticalPoint[i].WrappedDeflectionPoint;
                }
            }
        }

        public static void CopyStickDeflection(ref JALRALIA_GAMEPAD_STICK_DEFLECTION source, ref JALRALIA_GAMEPAD_STICK_DEFLECTION target)
        {
            // Clone gives the target new arrays, so later writes into the slots of one curve's
            // arrays do not show up in the other's.
            target.HorizontalPoint = (JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[])source.HorizontalPoint.Clone();
            target.VerticalPoint = (JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[])source.VerticalPoint.Clone();
        }
    }
}
