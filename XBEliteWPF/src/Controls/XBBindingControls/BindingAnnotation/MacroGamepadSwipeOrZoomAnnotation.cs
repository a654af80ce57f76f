/*
 * Represents a touchpad swipe or zoom gesture in the Combo menu, together with the controller type
 * it belongs to. The icon is looked up in application resources by the key's description, but only
 * when that controller type is expected to have a touchpad (IsTouchpadExpected). If it is not, or
 * if the description is not listed, the unknown-button drawing is shown instead. Equality needs
 * both the same key and the same controller type, so one gesture on two controller types counts as
 * two annotations.
 */
using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект свайпов и масштабирования тачпада геймпада в меню Комбо
    /// </summary>
    public class MacroGamepadSwipeOrZoomAnnotation : BaseMacroAnnotation
    {
        /// <summary>
        /// Название клавиши
        /// </summary>
        public KeyScanCodeV2 Key { get; set; }

        /// <summary>
        /// Тип контроллера
        /// </summary>
        public ControllerTypeEnum ControllerType { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public MacroGamepadSwipeOrZoomAnnotation(KeyScanCodeV2 key, ControllerTypeEnum controllerType)
        {
            Key = key;
            ControllerType = controllerType;
        }

        /// <summary>
        /// Получить иконку аннотации
        /// </summary>
        protected override Drawing GetIconUri()
        {
            // Starts as null so that every path that assigns no drawing falls through to the
            // unknown-button fallback below.
            Drawing annotationDrawing = null;
            // Each case pairs one gesture with one drawing. There are ten cases: zoom in, zoom
            // out, and one-finger and two-finger swipes in four directions each.
            switch (Key.Description)
            {
                case "BTN_TOUCHPAD_ZOOM_IN":
                {
                    // Every case repeats this touchpad check. For a controller type without an
                    // expected touchpad the drawing stays null, so, for example, zoom-in on such a
                    // controller shows the unknown-button icon.
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource("IcoZoomIn") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_ZOOM_OUT":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource("IcoZoomOut") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource("IcoSwipeUp") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource("IcoSwipeDown") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource(
                            "IcoSwipeLeft") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource(
                            "IcoSwipeRight") as Drawing;
                    }

                    break;
                }
                // Two-finger swipes use their own drawings, separate from the one-finger drawings
                // for the same direction.
                case "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource(
                            "IcoTwoSwipeUp") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource(
                            "IcoTwoSwipeDown") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource(
                            "IcoTwoSwipeLeft") as Drawing;
                    }

                    break;
                }
                case "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT":
                {
                    if (ControllerType.IsTouchpadExpected())
                    {
                        annotationDrawing = Application.Current.TryFindResource(
                            "IcoTwoSwipeRight") as Drawing;
                    }

                    break;
                }
            }

            // Catches three outcomes: a description with no case, a controller type without an
            // expected touchpad, and a resource that is missing or is not a Drawing.
            if (annotationDrawing == null)
            {
                // The fallback can itself still be null if UriBtnUnknown is missing or is not a
                // Drawing.
                annotationDrawing = Application.Current.TryFindResource("UriBtnUnknown") as Drawing;
            }
            return annotationDrawing;
        }

        /// <summary>
        /// Получить описание аннотации
        /// </summary>
        protected override string GetDescription()
        {
            return string.Empty;
        }

        /// <inheritdoc/>
        public override bool Equals(BaseMacroAnnotation macroAnnotation)
        {
            if (GetType() != macroAnnotation.GetType()) return false;

            // The controller type is part of equality because it decides whether a gesture drawing
            // appears at all.
            return Key == ((MacroGamepadSwipeOrZoomAnnotation)macroAnnotation).Key &&
                   ControllerType == ((MacroGamepadSwipeOrZoomAnnotation)macroAnnotation).ControllerType;
        }
    }
}
