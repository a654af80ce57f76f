/*
 * Classifies GamepadButton values by testing each value against fixed, named sets of enum members.
 * Wider predicates are built by OR-ing narrower ones, so a family such as a stick is the union of
 * its four directions and its zones. The mapping-availability predicates combine these families to
 * decide which kinds of mapping a button accepts. RevertStickAxis, GetGamepadButtonCategory and
 * GetDirection turn a button into its opposite, a category or a direction. Every method is a pure
 * function of its argument with no shared state, so callers may use them in any order.
 */
using XBEliteWPF.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    /// <summary>
    /// Nothing here depends on the numeric layout of GamepadButton; every test names members
    /// explicitly, so a new enum member is recognised only by the predicates it is added to.
    /// </summary>
    public static class GamepadButtonExtensions
    {
        /// <summary>
        /// Only BTN_EMPTY and BTN_NOT_SELECTED are rejected. Any other value, including an integer
        /// cast to GamepadButton that matches no named member, counts as real.
        /// </summary>
        public static bool IsRealButton(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_EMPTY || gb == GamepadButton.BTN_NOT_SELECTED)
                return false;

            return true;
        }

        /// <summary>
        /// Covers the four D-pad directions only. No zone predicate in this class tests D-pad
        /// members, so this set is the whole D-pad family.
        /// </summary>
        public static bool IsDPAD(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_DPAD_LEFT || gb == GamepadButton.BTN_DPAD_UP || gb == GamepadButton.BTN_DPAD_RIGHT || gb == GamepadButton.BTN_DPAD_DOWN)
                return true;
            
            return false;
        }

        /// <summary>
        /// BUTTON_1 to BUTTON_4 are the members that GetGamepadButtonCategory annotates as A, B, X
        /// and Y. IsJoyConRightContainsButton uses this set for the right half.
        /// </summary>
        public static bool IsDiamond(this GamepadButton gb)
        {
            if (gb == GamepadButton.BUTTON_1 || gb == GamepadButton.BUTTON_2 || gb == GamepadButton.BUTTON_3 || gb == GamepadButton.BUTTON_4)
                return true;

            return false;
        }

        /// <summary>
        /// Mouse-stick membership covers the four plain mouse directions and every mouse zone,
        /// plain and directional. IsMouseDirection, by contrast, excludes all zones.
        /// </summary>
        public static bool IsMouseStick(this GamepadButton gb)
        {
            return (gb.IsMouseDirection() || gb.IsMouseZone());
        }

        /// <summary>
        /// A stick family is a direction-or-zone union. For example, BTN_LEFT_THUMBSTICK_HIGH_UP is
        /// a left-stick member through IsLeftStickZone, but IsLeftStickDirection rejects it.
        /// </summary>
        public static bool IsLeftStick(this GamepadButton gb)
        {
            return (gb.IsLeftStickDirection() || gb.IsLeftStickZone());
        }

        /// <summary>
        /// This mirrors IsLeftStick for the right-stick members, so the two families never share a
        /// member.
        /// </summary>
        public static bool IsRightStick(this GamepadButton gb)
        {
            return (gb.IsRightStickDirection() || gb.IsRightStickZone());
        }

        /// <summary>
        /// Only the four plain mouse directions match here. IsAnalog and
        /// IsKeyComboMappingAvailiable rely on this narrower set, so mouse zones are treated
        /// differently from mouse directions.
        /// </summary>
        public static bool IsMouseDirection(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_MOUSE_LEFT || gb == GamepadButton.BTN_MOUSE_UP || gb == GamepadButton.BTN_MOUSE_DOWN || gb == GamepadButton.BTN_MOUSE_RIGHT)
                return true;

            return false;
        }

        /// <summary>
        /// Gyro tilt is the union of three subsets: four tilt directions, the two leans, and every
        /// gyro tilt zone. IsShiftModifierable and IsAdvancedMappingAvailiable use this full set.
        /// </summary>
        public static bool IsGyroTilt(this GamepadButton gb)
        {
            return (gb.IsGyroTiltDirection() || gb.IsGyroLean() || gb.IsGyroTiltZone());
        }

        /// <summary>
        /// This covers directions and leans but no zones. IsGamepadMappingAvailiable excludes
        /// exactly this set, which leaves gyro tilt zones mappable.
        /// </summary>
        public static bool IsAnyGyroTiltDirection(this GamepadButton gb)
        {
            return (gb.IsGyroTiltDirection() || gb.IsGyroLean());
        }

        public static bool IsGyroTiltDirection(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_GYRO_TILT_LEFT || gb == GamepadButton.BTN_GYRO_TILT_UP || gb == GamepadButton.BTN_GYRO_TILT_DOWN || gb == GamepadButton.BTN_GYRO_TILT_RIGHT)
                return true;

            return false;
        }

        public static bool IsGyroLean(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_GYRO_TILT_LEAN_LEFT || gb == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT)
                return true;

            return false;
        }

        /// <summary>
        /// Matches the left and right tilts together with both leans, and leaves out the up and
        /// down tilts.
        /// </summary>
        public static bool IsGyroYZDirection(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_GYRO_TILT_LEFT || gb == GamepadButton.BTN_GYRO_TILT_RIGHT || gb == GamepadButton.BTN_GYRO_TILT_LEAN_LEFT || gb == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT)
                return true;

            return false;
        }

        /// <summary>
        /// A zone family has three plain levels (LOW, MED, HIGH) plus twelve directional
        /// combinations, which makes fifteen members. The mouse, left-stick and right-stick zone
        /// predicates below repeat this exact shape.
        /// </summary>
        public static bool IsGyroTiltZone(this GamepadButton gb)
        {
            return (
                gb == GamepadButton.BTN_GYRO_TILT_LOW ||
                gb == GamepadButton.BTN_GYRO_TILT_MED ||
                gb == GamepadButton.BTN_GYRO_TILT_HIGH ||
                gb.IsGyroTiltZoneDirectional());
        }

        /// <summary>
        /// A directional zone pairs a level with a direction. The four one-direction helpers are
        /// kept separate so that IsAnyLeftDirectionalZone and its siblings can reuse them across
        /// families.
        /// </summary>
        public static bool IsGyroTiltZoneDirectional(this GamepadButton gb)
        {
            return (gb.IsGyroTiltZoneDirectionalLeft() ||
                    gb.IsGyroTiltZoneDirectionalUp() ||
                    gb.IsGyroTiltZoneDirectionalRight() ||
                    gb.IsGyroTiltZoneDirectionalDown());
        }

        /// <summary>
        /// Each one-direction helper accepts the LOW, MED and HIGH variant of a single direction,
        /// and nothing else.
        /// </summary>
        public static bool IsGyroTiltZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LOW_LEFT ||
                   gb == GamepadButton.BTN_GYRO_TILT_MED_LEFT ||
                   gb == GamepadButton.BTN_GYRO_TILT_HIGH_LEFT;
        }

        public static bool IsGyroTiltZoneDirectionalUp(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LOW_UP ||
                   gb == GamepadButton.BTN_GYRO_TILT_MED_UP ||
                   gb == GamepadButton.BTN_GYRO_TILT_HIGH_UP;
        }

        public static bool IsGyroTiltZoneDirectionalRight(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LOW_RIGHT ||
                   gb == GamepadButton.BTN_GYRO_TILT_MED_RIGHT ||
                   gb == GamepadButton.BTN_GYRO_TILT_HIGH_RIGHT;
        }

        public static bool IsGyroTiltZoneDirectionalDown(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LOW_DOWN ||
                   gb == GamepadButton.BTN_GYRO_TILT_MED_DOWN ||
                   gb == GamepadButton.BTN_GYRO_TILT_HIGH_DOWN;
        }

        /// <summary>
        /// Covers the plain left-stick directions. Zone members such as
        /// BTN_LEFT_THUMBSTICK_LOW_LEFT are not included.
        /// </summary>
        public static bool IsLeftStickDirection(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN || gb == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                return true;

            return false;
        }

        /// <summary>
        /// The X axis is left plus right, and the Y axis below is up plus down. Together the two
        /// axis sets split the four directions without overlap.
        /// </summary>
        public static bool IsLeftStickDirectionXAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
                return true;

            return false;
        }

        public static bool IsLeftStickDirectionYAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                return true;

            return false;
        }

        /// <summary>
        /// This is the right-stick counterpart of IsLeftStickDirection, and it likewise excludes
        /// zones.
        /// </summary>
        public static bool IsRightStickDirection(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                return true;

            return false;
        }

        public static bool IsRightStickDirectionXAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                return true;

            return false;
        }

        public static bool IsRightStickDirectionYAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                return true;

            return false;
        }

        /// <summary>
        /// The mouse zone family has the same fifteen-member shape as the gyro tilt zones: three
        /// plain levels plus the directional variants.
        /// </summary>
        public static bool IsMouseZone(this GamepadButton gb)
        {
            return (
                gb == GamepadButton.BTN_MOUSE_LOW ||
                gb == GamepadButton.BTN_MOUSE_MED ||
                gb == GamepadButton.BTN_MOUSE_HIGH ||
                gb.IsMouseZoneDirectional());
        }

        public static bool IsMouseZoneDirectional(this GamepadButton gb)
        {
            return (gb.IsMouseZoneDirectionalLeft() ||
                    gb.IsMouseZoneDirectionalUp() ||
                    gb.IsMouseZoneDirectionalRight() ||
                    gb.IsMouseZoneDirectionalDown());
        }

        public static bool IsMouseZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_LOW_LEFT ||
                   gb == GamepadButton.BTN_MOUSE_MED_LEFT ||
                   gb == GamepadButton.BTN_MOUSE_HIGH_LEFT;
        }

        public static bool IsMouseZoneDirectionalUp(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_LOW_UP ||
                   gb == GamepadButton.BTN_MOUSE_MED_UP ||
                   gb == GamepadButton.BTN_MOUSE_HIGH_UP;
        }

        public static bool IsMouseZoneDirectionalRight(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_LOW_RIGHT ||
                   gb == GamepadButton.BTN_MOUSE_MED_RIGHT ||
                   gb == GamepadButton.BTN_MOUSE_HIGH_RIGHT;
        }

        public static bool IsMouseZoneDirectionalDown(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_LOW_DOWN ||
                   gb == GamepadButton.BTN_MOUSE_MED_DOWN ||
                   gb == GamepadButton.BTN_MOUSE_HIGH_DOWN;
        }

        /// <summary>
        /// This is the left-stick zone family: three plain levels plus twelve directional members,
        /// checked through the helpers below.
        /// </summary>
        public static bool IsLeftStickZone(this GamepadButton gb)
        {
            return (
                gb == GamepadButton.BTN_LEFT_THUMBSTICK_LOW ||
                gb == GamepadButton.BTN_LEFT_THUMBSTICK_MED ||
                gb == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH ||
                gb.IsLeftStickZoneDirectional());
        }

        public static bool IsLeftStickZoneDirectional(this GamepadButton gb)
        {
            return (gb.IsLeftStickZoneDirectionalLeft() ||
                    gb.IsLeftStickZoneDirectionalUp() ||
                    gb.IsLeftStickZoneDirectionalRight() ||
                    gb.IsLeftStickZoneDirectionalDown());
        }

        public static bool IsLeftStickZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LOW_LEFT ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_MED_LEFT ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_LEFT;
        }

        public static bool IsLeftStickZoneDirectionalUp(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LOW_UP ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_MED_UP ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_UP;
        }

        public static bool IsLeftStickZoneDirectionalRight(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LOW_RIGHT ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_MED_RIGHT ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_RIGHT;
        }

        public static bool IsLeftStickZoneDirectionalDown(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LOW_DOWN ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_MED_DOWN ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_DOWN;
        }

        /// <summary>
        /// The right-stick zone family follows the same structure as the left-stick one, with its
        /// own members.
        /// </summary>
        public static bool IsRightStickZone(this GamepadButton gb)
        {
            return (
                gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW ||
                gb == GamepadButton.BTN_RIGHT_THUMBSTICK_MED ||
                gb == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH ||
                gb.IsRightStickZoneDirectional());
        }

        public static bool IsRightStickZoneDirectional(this GamepadButton gb)
        {
            return (gb.IsRightStickZoneDirectionalLeft() ||
                    gb.IsRightStickZoneDirectionalUp() ||
                    gb.IsRightStickZoneDirectionalRight() ||
                    gb.IsRightStickZoneDirectionalDown());
        }

        public static bool IsRightStickZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_LEFT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_MED_LEFT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_LEFT;
        }

        public static bool IsRightStickZoneDirectionalUp(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_UP ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_MED_UP ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_UP;
        }

        public static bool IsRightStickZoneDirectionalRight(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_RIGHT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_MED_RIGHT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_RIGHT;
        }

        public static bool IsRightStickZoneDirectionalDown(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_DOWN ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_MED_DOWN ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_DOWN;
        }

        /// <summary>
        /// This is the mouse counterpart of IsStickXAxis. IsStickXAxis itself covers only
        /// thumbstick members, so callers that also handle the mouse must check both.
        /// </summary>
        public static bool IsMouseStickXAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_MOUSE_LEFT || gb == GamepadButton.BTN_MOUSE_RIGHT)
                return true;

            return false;
        }

        /// <summary>
        /// Accepts the left/right directions of both sticks at once, for callers that care about
        /// the axis but not which stick it belongs to.
        /// </summary>
        public static bool IsStickXAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT 
                || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
                return true;

            return false;
        }

        public static bool IsMouseStickYAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_MOUSE_UP || gb == GamepadButton.BTN_MOUSE_DOWN)
                return true;

            return false;
        }

        public static bool IsStickYAxis(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN 
                || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                return true;

            return false;
        }


        /// <summary>
        /// Picks the left side of the X axis on either stick. Combined with IsStickXAxis, it tells
        /// left from right; BTN_LEFT_THUMBSTICK_RIGHT passes IsStickXAxis but fails here. Mouse
        /// members are not included.
        /// </summary>
        public static bool IsStickXLeft(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT;
        }

        /// <summary>
        /// Picks the down side of the Y axis on either stick, and pairs with IsStickYAxis in the
        /// same way IsStickXLeft pairs with IsStickXAxis.
        /// </summary>
        public static bool IsStickYDown(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
        }


        /// <summary>
        /// Returns the opposite direction on the same stick, for example BTN_LEFT_THUMBSTICK_UP to
        /// BTN_LEFT_THUMBSTICK_DOWN. Applying it twice gives back the input. Every other value
        /// passes through unchanged, including zones such as BTN_RIGHT_THUMBSTICK_HIGH_UP and mouse
        /// directions.
        /// </summary>
        public static GamepadButton RevertStickAxis(this GamepadButton gb)
        {
            // This guard returns early for anything that is not a plain stick direction, so the
            // switch below only ever sees one of the eight stick directions.
            if (!gb.IsLeftStickDirection() && !gb.IsRightStickDirection())
                return gb;

            // The swaps stay on the same stick and the same axis: up pairs with down and left
            // pairs with right. The cases never cross between the left and right stick.
            switch (gb)
            {
                //Left stick
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                    return GamepadButton.BTN_LEFT_THUMBSTICK_DOWN;
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    return GamepadButton.BTN_LEFT_THUMBSTICK_UP;
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                    return GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT;
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    return GamepadButton.BTN_LEFT_THUMBSTICK_LEFT;

                //Right stick
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                    return GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    return GamepadButton.BTN_RIGHT_THUMBSTICK_UP;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                    return GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    return GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT;

                default:
                    return gb;
            }
        }

        /// <summary>
        /// IsLeftStickClick and IsRightStickClick identify the stick clicks by single members,
        /// BUTTON_9 and BUTTON_10. GetGamepadButtonCategory gives these the LeftStickClick and
        /// RightStickClick categories.
        /// </summary>
        public static bool IsLeftStickClick(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_9;
        }

        public static bool IsRightStickClick(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_10;
        }

        /// <summary>
        /// Stick clicks are not part of this set. Only directions and zones count, because
        /// IsLeftStick and IsRightStick cover nothing else.
        /// </summary>
        public static bool IsAnyStick(this GamepadButton gb)
        {
            return gb.IsLeftStick() || gb.IsRightStick();
        }

        public static bool IsAnyStickDirection(this GamepadButton gb)
        {
            return gb.IsLeftStickDirection() || gb.IsRightStickDirection();
        }

        /// <summary>
        /// Covers plain stick directions, gyro tilt directions and gyro leans. All zones and mouse
        /// directions are excluded.
        /// </summary>
        public static bool IsAnyStickOrGyroTiltDirection(this GamepadButton gb)
        {
            return (gb.IsAnyStickDirection() || gb.IsAnyGyroTiltDirection());
        }

        /// <summary>
        /// Across the four zone families (left stick, right stick, gyro tilt, mouse), four
        /// directions times three levels makes 48 directional members. Trigger zones have no
        /// directional variant in these checks.
        /// </summary>
        public static bool IsAnyDirectionalZone(this GamepadButton gb)
        {
            return (gb.IsAnyLeftDirectionalZone() || gb.IsAnyRightDirectionalZone() || gb.IsAnyUpDirectionalZone() || gb.IsAnyDownDirectionalZone());
        }

        /// <summary>
        /// Each direction check gathers one direction from all four zone families, so GetDirection
        /// can resolve the direction without knowing which family the button belongs to.
        /// </summary>
        public static bool IsAnyLeftDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalLeft() || gb.IsRightStickZoneDirectionalLeft() || gb.IsGyroTiltZoneDirectionalLeft() || gb.IsMouseZoneDirectionalLeft();
        }

        public static bool IsAnyRightDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalRight() || gb.IsRightStickZoneDirectionalRight() || gb.IsGyroTiltZoneDirectionalRight() || gb.IsMouseZoneDirectionalRight();
        }

        public static bool IsAnyUpDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalUp() || gb.IsRightStickZoneDirectionalUp() || gb.IsGyroTiltZoneDirectionalUp() || gb.IsMouseZoneDirectionalUp();
        }

        public static bool IsAnyDownDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalDown() || gb.IsRightStickZoneDirectionalDown() || gb.IsGyroTiltZoneDirectionalDown() || gb.IsMouseZoneDirectionalDown();
        }

        public static bool IsAnyStickClick(this GamepadButton gb)
        {
            return gb.IsLeftStickClick() || gb.IsRightStickClick();
        }

        /// <summary>
        /// Covers the nine members prefixed BTN_DS4_TOUCHPAD_. These are separate from the
        /// BTN_TOUCHPAD_ members that the virtual-touchpad predicates below test.
        /// </summary>
        public static bool IsPhysicalTouchpad1(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BTN_DS4_TOUCHPAD_TAP_LEFT:
                case GamepadButton.BTN_DS4_TOUCHPAD_TAP_RIGHT:
                case GamepadButton.BTN_DS4_TOUCHPAD_TAP_ONE_FINGER:
                case GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_LEFT:
                case GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT:
                case GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_UP:
                case GamepadButton.BTN_DS4_TOUCHPAD_SWIPE_ONE_FINGER_DOWN:
                case GamepadButton.BTN_DS4_TOUCHPAD_MULTI_TAP:
                case GamepadButton.BTN_DS4_TOUCHPAD_TAP_TWO_FINGERS:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// This is the BTN_DS4_TOUCHPAD2_ counterpart of IsPhysicalTouchpad1, with the same nine
        /// gesture kinds.
        /// </summary>
        public static bool IsPhysicalTouchpad2(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BTN_DS4_TOUCHPAD2_TAP_LEFT:
                case GamepadButton.BTN_DS4_TOUCHPAD2_TAP_RIGHT:
                case GamepadButton.BTN_DS4_TOUCHPAD2_TAP_ONE_FINGER:
                case GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_LEFT:
                case GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_RIGHT:
                case GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_UP:
                case GamepadButton.BTN_DS4_TOUCHPAD2_SWIPE_ONE_FINGER_DOWN:
                case GamepadButton.BTN_DS4_TOUCHPAD2_MULTI_TAP:
                case GamepadButton.BTN_DS4_TOUCHPAD2_TAP_TWO_FINGERS:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The virtual touchpad is every BTN_TOUCHPAD_ member recognised by the one-finger and
        /// two-finger groups: taps, multi tap, swipes and zoom.
        /// </summary>
        public static bool IsAnyVirtualTouchpad(this GamepadButton gb)
        {
            return (gb.IsTouchpadAnyOneFinger() || gb.IsTouchpadAnyTwoFingers());
        }

        public static bool IsAnyPhysicalTouchpad(this GamepadButton gb)
        {
            return (gb.IsPhysicalTouchpad1() || gb.IsPhysicalTouchpad2());
        }

        /// <summary>
        /// Combines the virtual and both physical touchpad sets, so a caller can use this one check
        /// for any touchpad gesture.
        /// </summary>
        public static bool IsAnyTouchpad(this GamepadButton gb)
        {
            return (gb.IsAnyVirtualTouchpad() || gb.IsAnyPhysicalTouchpad());
        }

        /// <summary>
        /// One-finger touches are the left, right and center taps. One-finger swipes are checked
        /// separately by IsTouchpadOneFingerSwipe.
        /// </summary>
        public static bool IsTouchpadOneFingerTouch(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_TOUCHPAD_TAP_LEFT || gb == GamepadButton.BTN_TOUCHPAD_TAP_RIGHT || gb == GamepadButton.BTN_TOUCHPAD_TAP_CENTER)
                return true;

            return false;
        }

        /// <summary>
        /// Only the multi tap counts as a two-finger touch. Zoom and two-finger swipes are added in
        /// IsTouchpadAnyTwoFingers.
        /// </summary>
        public static bool IsTouchpadTwoFingersTouch(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TOUCHPAD_MULTI_TAP;
        }

        public static bool IsTouchpadOneFingerSwipe(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP || gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN || gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT || gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT)
                return true;

            return false;
        }


        public static bool IsTouchpadTwoFingersSwipe(this GamepadButton gb)
        {
            if (gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP || gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN || gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT || gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT)
                return true;

            return false;
        }

        /// <summary>
        /// Zoom in and zoom out are the only zoom members. They count as two-finger gestures, and
        /// they are also included by IsTouchpadSwipeOrZoom.
        /// </summary>
        public static bool IsTouchpadZoom(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TOUCHPAD_ZOOM_IN || gb == GamepadButton.BTN_TOUCHPAD_ZOOM_OUT;
        }

        public static bool IsTouchpadAnyOneFinger(this GamepadButton gb)
        {
            return (gb.IsTouchpadOneFingerTouch() || gb.IsTouchpadOneFingerSwipe());
        }

        /// <summary>
        /// Two-finger gestures are the multi tap, both zooms and the four two-finger swipes, which
        /// makes seven members in total.
        /// </summary>
        public static bool IsTouchpadAnyTwoFingers(this GamepadButton gb)
        {
            return (gb.IsTouchpadTwoFingersTouch() || gb.IsTouchpadZoom() || gb.IsTouchpadTwoFingersSwipe());
        }

        /// <summary>
        /// Covers all eight swipes, one-finger and two-finger, without zoom.
        /// </summary>
        public static bool IsTouchpadSwipe(this GamepadButton gb)
        {
            return (gb.IsTouchpadOneFingerSwipe() || gb.IsTouchpadTwoFingersSwipe());
        }

        public static bool IsTouchpadSwipeOrZoom(this GamepadButton gb)
        {
            return (gb.IsTouchpadSwipe() || gb.IsTouchpadZoom());
        }

        /// <summary>
        /// Only stick zones count here; plain stick directions are not included.
        /// </summary>
        public static bool IsAnyStickZone(this GamepadButton gb)
        {
            return (gb.IsLeftStickZone() || gb.IsRightStickZone());
        }

        /// <summary>
        /// This is the broadest zone check. Unlike IsAnyNonDirectionalZone and GetDirection's
        /// directional checks, it includes the left and right trigger zones.
        /// </summary>
        public static bool IsAnyZone(this GamepadButton gb)
        {
            return (gb.IsAnyStickZone() || gb.IsAnyTriggerZone() || gb.IsGyroTiltZone() || gb.IsMouseZone());
        }

        /// <summary>
        /// For each family, being a zone but not a directional zone leaves only the plain LOW, MED
        /// and HIGH members. Trigger zones are not tested here, so BTN_LEFT_TRIGGER_LOW returns
        /// false.
        /// </summary>
        public static bool IsAnyNonDirectionalZone(this GamepadButton gb)
        {
            return ((gb.IsLeftStickZone() && !gb.IsLeftStickZoneDirectional()) ||
                    (gb.IsRightStickZone() && !gb.IsRightStickZoneDirectional()) ||
                    (gb.IsMouseZone() && !gb.IsMouseZoneDirectional()) ||
                    (gb.IsGyroTiltZone() && !gb.IsGyroTiltZoneDirectional()));
        }

        /// <summary>
        /// Adds stick directions, gyro directions and leans to every zone. Mouse directions, D-pad
        /// members and trigger presses fall outside this set.
        /// </summary>
        public static bool IsAnyZoneOrDirections(this GamepadButton gb)
        {
            return gb.IsAnyZone() || gb.IsAnyStickDirection() || gb.IsGyroTiltDirection() || gb.IsGyroLean();
        }

        /// <summary>
        /// A trigger is its press member plus its three zone members. BTN_LEFT_TRIGGER_ANALOG is
        /// not part of this family.
        /// </summary>
        public static bool IsLeftTrigger(this GamepadButton gb)
        {
            return (gb.IsLeftTriggerPress() || gb.IsLeftTriggerZone());
        }

        public static bool IsRightTrigger(this GamepadButton gb)
        {
            return (gb.IsRightTriggerPress() || gb.IsRightTriggerZone());
        }

        public static bool IsLeftTriggerPress(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_TRIGGER;
        }

        public static bool IsRightTriggerPress(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_TRIGGER;
        }

        public static bool IsLeftTriggerZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_TRIGGER_LOW || gb == GamepadButton.BTN_LEFT_TRIGGER_MED || gb == GamepadButton.BTN_LEFT_TRIGGER_HIGH;
        }

        public static bool IsRightTriggerZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_TRIGGER_LOW || gb == GamepadButton.BTN_RIGHT_TRIGGER_MED || gb == GamepadButton.BTN_RIGHT_TRIGGER_HIGH;
        }

        /// <summary>
        /// Matches only the two press members. IsAnyTrigger below widens this to include the
        /// trigger zones.
        /// </summary>
        public static bool IsAnyTriggerPress(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_TRIGGER || gb == GamepadButton.BTN_RIGHT_TRIGGER;
        }

        public static bool IsAnyTrigger(this GamepadButton gb)
        {
            return (gb.IsLeftTrigger() || gb.IsRightTrigger());
        }

        public static bool IsAnyTriggerZone(this GamepadButton gb)
        {
            return (gb.IsLeftTriggerZone() || gb.IsRightTriggerZone());
        }

        /// <summary>
        /// All four paddle members count; GetGamepadButtonCategory puts these same four members in
        /// its Paddles category.
        /// </summary>
        public static bool IsAnyPaddle(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_LOWER_PADDLE || gb == GamepadButton.BTN_LEFT_UPPER_PADDLE || gb == GamepadButton.BTN_RIGHT_LOWER_PADDLE || gb == GamepadButton.BTN_RIGHT_UPPER_PADDLE;
        }

        /// <summary>
        /// The bumpers are BUTTON_5 and BUTTON_6, which GetGamepadButtonCategory annotates as LB
        /// and RB.
        /// </summary>
        public static bool IsAnyBumper(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_5 || gb == GamepadButton.BUTTON_6;
        }

        /// <summary>
        /// This is defined as the complement of IsAnalog. As a result, gyro leans, gyro tilt zones,
        /// mouse zones, touchpad gestures, the D-pad and every unknown value count as digital.
        /// </summary>
        public static bool IsDigital(this GamepadButton gb)
        {
            return !gb.IsAnalog();
        }

        /// <summary>
        /// Stick zones count as analog because IsAnyStick includes them, and trigger zones count
        /// through IsAnyTrigger. Mouse zones, gyro leans and gyro tilt zones are not analog here.
        /// </summary>
        public static bool IsAnalog(this GamepadButton gb)
        {
            return (gb.IsAnyStick() || gb.IsMouseDirection() || gb.IsGyroTiltDirection() || gb.IsAnyTrigger());
        }

        /// <summary>
        /// Rules out every stick member, every mouse member (directions and zones), and gyro tilt
        /// directions and leans. Gyro tilt zones, triggers and touchpad gestures stay available.
        /// </summary>
        public static bool IsGamepadMappingAvailiable(this GamepadButton gb)
        {
            return (!gb.IsAnyStick() && !gb.IsMouseStick() && !gb.IsAnyGyroTiltDirection());
        }

        /// <summary>
        /// Compared with IsGamepadMappingAvailiable, this also rules out trigger zones and all gyro
        /// tilt zones. Trigger presses, D-pad, face buttons and paddles remain shift-modifiable.
        /// </summary>
        public static bool IsShiftModifierable(this GamepadButton gb)
        {
            return (!gb.IsAnyStick() && !gb.IsAnyTriggerZone() && !gb.IsMouseStick() && !gb.IsGyroTilt());
        }

        /// <summary>
        /// Only the four plain mouse directions are refused. Mouse zones and all other members are
        /// accepted.
        /// </summary>
        public static bool IsKeyComboMappingAvailiable(this GamepadButton gb)
        {
            return (!gb.IsMouseDirection());
        }

        /// <summary>
        /// Accepts sticks (directions and zones), plain mouse directions and every gyro tilt
        /// member. Mouse zones are not accepted, because IsMouseDirection excludes them.
        /// </summary>
        public static bool IsAdvancedMappingAvailiable(this GamepadButton gb)
        {
            return (gb.IsAnyStick() || gb.IsMouseDirection() || gb.IsGyroTilt());
        }

        /// <summary>
        /// The trigger zone members themselves also pass this check, since IsAnyTrigger includes
        /// them along with the presses.
        /// </summary>
        public static bool IsTriggerZonesMappingAvailiable(this GamepadButton gb)
        {
            return (gb.IsAnyTrigger());
        }

        /// <summary>
        /// A directional zone such as BTN_LEFT_THUMBSTICK_LOW_UP is not listed among the
        /// LeftStickZone cases. It therefore falls to the default branch and gets None.
        /// </summary>
        public static GamepadButtonCategory GetGamepadButtonCategory(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BUTTON_1:            //A
                case GamepadButton.BUTTON_2:            //B
                case GamepadButton.BUTTON_3:            //X
                case GamepadButton.BUTTON_4:            //Y
                case GamepadButton.BUTTON_5:            //LB
                case GamepadButton.BUTTON_6:            //RB
                case GamepadButton.BUTTON_7:            //BACK
                case GamepadButton.BUTTON_8:            //START
                    return GamepadButtonCategory.Button;
                case GamepadButton.BUTTON_9:            //LSTICK_CLICK
                    return GamepadButtonCategory.LeftStickClick;
                case GamepadButton.BUTTON_10:           //RSTICK_CLICK
                    return GamepadButtonCategory.RightStickClick;
                case GamepadButton.BTN_LEFT_UPPER_PADDLE:
                case GamepadButton.BTN_RIGHT_UPPER_PADDLE:
                case GamepadButton.BTN_LEFT_LOWER_PADDLE:
                case GamepadButton.BTN_RIGHT_LOWER_PADDLE:
                    return GamepadButtonCategory.Paddles;
                case GamepadButton.BTN_DPAD_UP:
                case GamepadButton.BTN_DPAD_DOWN:
                case GamepadButton.BTN_DPAD_LEFT:
                case GamepadButton.BTN_DPAD_RIGHT:
                    return GamepadButtonCategory.Dpad;
                case GamepadButton.BTN_LEFT_THUMBSTICK_LOW:
                case GamepadButton.BTN_LEFT_THUMBSTICK_MED:
                case GamepadButton.BTN_LEFT_THUMBSTICK_HIGH:
                    return GamepadButtonCategory.LeftStickZone;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    return GamepadButtonCategory.LeftStickDirection;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LOW:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_MED:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH:
                    return GamepadButtonCategory.RightStickZone;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    return GamepadButtonCategory.RightStickDirection;
                // Only the plain gyro tilt levels map to GyroTiltDirectionZone; the directional
                // gyro zones fall to the default branch.
                case GamepadButton.BTN_GYRO_TILT_LOW:
                case GamepadButton.BTN_GYRO_TILT_MED:
                case GamepadButton.BTN_GYRO_TILT_HIGH:
                    return GamepadButtonCategory.GyroTiltDirectionZone;
                case GamepadButton.BTN_GYRO_TILT_UP:
                case GamepadButton.BTN_GYRO_TILT_DOWN:
                case GamepadButton.BTN_GYRO_TILT_LEFT:
                case GamepadButton.BTN_GYRO_TILT_RIGHT:
                // The two leans share the GyroTiltDirection category with the four tilt
                // directions, which matches IsAnyGyroTiltDirection.
                case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
                case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
                    return GamepadButtonCategory.GyroTiltDirection;
                case GamepadButton.BTN_LEFT_TRIGGER:
                    return GamepadButtonCategory.LeftTriggerClick;
                case GamepadButton.BTN_LEFT_TRIGGER_LOW:
                case GamepadButton.BTN_LEFT_TRIGGER_MED:
                case GamepadButton.BTN_LEFT_TRIGGER_HIGH:
                    return GamepadButtonCategory.LeftTriggerZone;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    return GamepadButtonCategory.RightTriggerClick;
                case GamepadButton.BTN_RIGHT_TRIGGER_LOW:
                case GamepadButton.BTN_RIGHT_TRIGGER_MED:
                case GamepadButton.BTN_RIGHT_TRIGGER_HIGH:
                    return GamepadButtonCategory.RightTriggerZone;
                // The default label sits inside the None group. Every member not listed in a case
                // above returns None: touchpad gestures, BUTTON_11, BUTTON_12, BTN_EMPTY, all
                // directional zones, and the explicitly listed analog-trigger, mouse and connect
                // members.
                default:
                case GamepadButton.BTN_LEFT_TRIGGER_ANALOG:
                case GamepadButton.BTN_RIGHT_TRIGGER_ANALOG:
                case GamepadButton.BTN_MOUSE_LOW:
                case GamepadButton.BTN_MOUSE_MED:
                case GamepadButton.BTN_MOUSE_HIGH:
                case GamepadButton.BTN_MOUSE_UP:
                case GamepadButton.BTN_MOUSE_DOWN:
                case GamepadButton.BTN_MOUSE_LEFT:
                case GamepadButton.BTN_MOUSE_RIGHT:
                case GamepadButton.BTN_CONNECT:
                    return GamepadButtonCategory.None;
            }
        }

        /// <summary>
        /// Resolves the first matching direction: left, right, up, then down. For example,
        /// BTN_MOUSE_MED_LEFT gives Left. Plain zones with no direction give All, and anything that
        /// is not a zone gives null.
        /// </summary>
        public static System.Nullable<Direction> GetDirection(this GamepadButton gb)
        {
            if (gb.IsAnyLeftDirectionalZone())
                return Direction.Left;
            if (gb.IsAnyRightDirectionalZone())
                return Direction.Right;

            if (gb.IsAnyUpDirectionalZone())
                return Direction.Up;
            if (gb.IsAnyDownDirectionalZone())
                return Direction.Down;

            // Reached only by non-directional zones, which includes trigger zones. For example,
            // BTN_RIGHT_TRIGGER_HIGH and BTN_GYRO_TILT_MED both give All.
            if (gb.IsAnyZone())
                return Direction.All;

            // Plain stick directions such as BTN_LEFT_THUMBSTICK_UP return null here, as do the
            // D-pad and mouse directions, because none of them is a zone.
            return null;
        }

        /// <summary>
        /// Gyro tilt members are accepted by both this method and IsJoyConRightContainsButton. All
        /// other accepted members belong to one side only: the left stick, BUTTON_9, the D-pad, the
        /// left trigger, the left paddles, BUTTON_5, BUTTON_7 and BUTTON_12.
        /// </summary>
        public static bool IsJoyConLeftContainsButton(this GamepadButton gb)
        {
            if (gb.IsLeftStick() ||
                gb.IsLeftStickClick() ||
                gb.IsAnyGyroTiltDirection() ||
                gb.IsGyroTiltZone() ||
                gb.IsDPAD() ||
                gb.IsLeftTrigger() ||
                gb == GamepadButton.BTN_LEFT_UPPER_PADDLE ||
                gb == GamepadButton.BTN_LEFT_LOWER_PADDLE ||
                gb == GamepadButton.BUTTON_5 ||
                gb == GamepadButton.BUTTON_7 ||
                gb == GamepadButton.BUTTON_12)
                return true;

            return false;
        }

        /// <summary>
        /// This mirrors the left-half check with the right stick, BUTTON_10, the BUTTON_1 to
        /// BUTTON_4 set, the right trigger, the right paddles, BUTTON_6, BUTTON_8 and BUTTON_11.
        /// </summary>
        public static bool IsJoyConRightContainsButton(this GamepadButton gb)
        {
            if (gb.IsRightStick() ||
                gb.IsRightStickClick() ||
                gb.IsAnyGyroTiltDirection() ||
                gb.IsGyroTiltZone() ||
                gb.IsDiamond() ||
                gb.IsRightTrigger() ||
                gb == GamepadButton.BTN_RIGHT_UPPER_PADDLE ||
                gb == GamepadButton.BTN_RIGHT_LOWER_PADDLE ||
                gb == GamepadButton.BUTTON_6 ||
                gb == GamepadButton.BUTTON_8 ||
                gb == GamepadButton.BUTTON_11)
                return true;

            return false;
        }
    }
}
