/*
 * Hands out virtual global buttons keyed by a running index, creating them on demand for each
 * controller and button type, and lists the global variable slots. A lookup by controller, type
 * and mode first searches the dictionary. On a miss it creates all five modes (0 to 4) for that
 * pair at once, then searches again. The dictionary's running counter is its only extra state: it
 * keys each entry, becomes that entry's ButtonIndex, and only grows.
 */
using System.Linq;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JetBrains.Annotations;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.MacroCompilers
{
    public static partial class MacroCompiler
    {
#region VirtualGlobalButton

        private partial class VirtualGlobalButton : ZBindable {
            public byte Mode { get; }

            // VirtualGlobalButton info constructors
            public VirtualGlobalButton(uint buttonIndex, byte controllerIndex, VirtualGlobalButtonEnum virtualGlobalButtonType,byte mode)
            {
                ButtonIndex = buttonIndex;
                ControllerIndex = controllerIndex;
                VirtualGlobalButtonType = virtualGlobalButtonType;
                Mode = mode;
            }

            /// <summary>
            /// Indices of 1023 and up are rejected, as is the Default type; the allocator keeps the
            /// counter below this bound.
            /// </summary>
            public bool IsValid() => ButtonIndex < 1023 && VirtualGlobalButtonType != VirtualGlobalButtonEnum.Default;
        }

        private class VirtualGlobalButtonsDictionary : ObservableDictionary<uint, VirtualGlobalButton> {
            /// <summary>
            /// Next free index; this code only ever increments it and never reuses a value.
            /// </summary>
            private uint _currentIndex = 0;

            public uint CurrentIndex => _currentIndex;

            public bool InitVirtualGlobalButton(byte controllerIndex, VirtualGlobalButtonEnum virtualGlobalButtonType)
            {
                // Overflow check:
                // up to 5 items are added, one for each mode.
                if (_currentIndex + 5 >= 1023) {
                    Tracer.TraceWrite($"InitVirtualGlobalButton: error! {_currentIndex + 5} >= {1023}",false);
                    return false;
                }

                for (byte modeN=0;modeN<=4;modeN++) {
                    // Modes already present for this controller and type are skipped, so a repeat
                    // call adds no duplicates and uses no indices.
                    if (!Values.Any(x => x.VirtualGlobalButtonType == virtualGlobalButtonType && x.ControllerIndex == controllerIndex && x.Mode == modeN)) {
                        Add(_currentIndex, new VirtualGlobalButton(_currentIndex, controllerIndex, virtualGlobalButtonType,modeN));
                        _currentIndex++;
                    }
                }
                return true;
            }


            [CanBeNull]
            public VirtualGlobalButton GetVirtualGlobalButton(byte controllerIndex, VirtualGlobalButtonEnum virtualGlobalButtonType, byte modeIndex)
            {
                VirtualGlobalButton virtualGlobalButton = Values.FirstOrDefault(x => x.VirtualGlobalButtonType == virtualGlobalButtonType 
                                                                    && x.ControllerIndex == controllerIndex 
                                                                    && x.Mode == modeIndex);
                if (virtualGlobalButton != null && virtualGlobalButton.IsValid())
                    return virtualGlobalButton;

                // A mode above 4 is never created, so for it the second search finds nothing and
                // null is returned.
                if (!InitVirtualGlobalButton(controllerIndex, virtualGlobalButtonType)) 
                    return null;

                return Values.FirstOrDefault(x => x.VirtualGlobalButtonType == virtualGlobalButtonType 
                                                                                   && x.ControllerIndex == controllerIndex 
                                                                                   && x.Mode == modeIndex);
            }
        }
#endregion

        public enum GlobalVar {
            Reserved,
            Mode,
            PhysSlot,
            MuteVirtualGlobalButton,
            VirtualLeftStickAbsoluteAxisX,
            VirtualLeftStickAbsoluteAxisY,
            VirtualRightStickAbsoluteAxisX,
            VirtualRightStickAbsoluteAxisY,
            VirtualLeftTriggerAbsoluteAxis,
            VirtualRightTriggerAbsoluteAxis,
            VirtualLeftStickRelativeAxisX,
            VirtualLeftStickRelativeAxisY,
            VirtualRightStickRelativeAxisX,
            VirtualRightStickRelativeAxisY,
            VirtualLeftTriggerRelativeAxis,
            VirtualRightTriggerRelativeAxis,

            LockedVirtualLeftStickRelativeAxisX,
            LockedVirtualLeftStickRelativeAxisY,
            LockedVirtualRightStickRelativeAxisX,
            LockedVirtualRightStickRelativeAxisY,
            LockedVirtualLeftTriggerRelativeAxis,
            LockedVirtualRightTriggerRelativeAxis,

            GyroModeYZ,
            GyroTiltDisabled,
            /// <summary>
            /// Not a variable: members are numbered from 0, so its value, 24, is the count of
            /// members before it.
            /// </summary>
            LastIndex
        }

    }
}
