/*
 * Holds the binding of one source input: its button description or key, its remap target, its
 * activators and the macro bytes compiled for it. RemapedTo decides the remap state: the shared
 * Unmapped instance means unmapped, and a description of another button means remapped. The IsAny
 * flags ask each activator in ActivatorXBBindingDictionary and are true as soon as one activator
 * matches. Setting IsChanged to true also marks HostCollection changed. Clone rebuilds the
 * activators one by one but shares the compiled byte arrays with the source.
 */
using System;
using System.Linq;
using BelsaZo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.KeyBindings.ActivatorXB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure.KeyBindings.XB
{
    /// <summary>
    /// The binding of one source input: a gamepad button (GamepadButtonDescription) or a key or mouse
    /// button (KeyScanCode). It holds what each activator does, the hardware remap of the button
    /// (RemapedTo: the button itself, another button, or Unmapped), and the macros the compiler built
    /// for it.
    /// </summary>
    [Serializable]
    public partial class XBBinding : ZBindable
    {
        private GamepadButtonDescription _remapedTo;
        /// <summary>
        /// Starts as NoMap, and the setter turns null into NoMap, so KeyScanCode never reads null.
        /// </summary>
        private KeyScanCodeV2 _keyScanCode = KeyScanCodeV2.NoMap;

        public BaseXBBindingCollection HostCollection { get; set; }

        public GamepadButtonDescription GamepadButtonDescription { get; }

        public GamepadButton GamepadButton
        {
            // A binding built by the one-argument constructor has no description, so this reads
            // BTN_NOT_SELECTED instead of throwing on null.
            get { return GamepadButtonDescription?.Button ?? GamepadButton.BTN_NOT_SELECTED; }
        }

        public KeyScanCodeV2 KeyScanCode
        {
            get { return _keyScanCode; }
            set { SetProperty(ref _keyScanCode, value ?? KeyScanCodeV2.NoMap); }
        }

        public ActivatorXBBindingDictionary ActivatorXBBindingDictionary { get; private set; }

        public ActivatorXBBinding SingleActivator
        {
            get { return ActivatorXBBindingDictionary[ActivatorType.Single]; }
        }

        public GamepadButtonDescription RemapedTo
        {
            get { return _remapedTo; }
            set { SetProperty(ref _remapedTo, value); }
        }

        public uint FeatureFlags { get; set; }

        /// <summary>
        /// The number of the compiled macro in the profile; -1 when none was compiled.
        /// </summary>
        public int MacroCounter { get; set; } = -1;

        public int ZeroRumbleCounter { get; set; } = -1;

        public byte[] CompiledPressMacroBytes { get; set; }

        public byte[] CompiledReleaseMacroBytes { get; set; }

        public XBBinding(BaseXBBindingCollection hostCollection) : this(hostCollection, null, null)
        {
        }

        public XBBinding(BaseXBBindingCollection hostCollection, GamepadButtonDescription gamepadButtonDescription, GamepadButtonDescription remapedTo)
        {
            HostCollection = hostCollection;
            GamepadButtonDescription = gamepadButtonDescription;
            // A null remap target falls back to the button itself, so a new binding for A gets
            // RemapedTo equal to A's description and reads neither remapped nor unmapped. The
            // field is set directly, so no property change is raised during construction.
            _remapedTo = remapedTo ?? gamepadButtonDescription;
            ActivatorXBBindingDictionary = new ActivatorXBBindingDictionary(this);
        }

        /// <summary>
        /// An edit of the binding (its remap, key or an activator) marks its collection changed.
        /// </summary>
        public override bool IsChanged
        {
            get { return base.IsChanged; }
            set
            {
                base.IsChanged = value;
                // Only true is passed up: clearing the flag on one binding leaves the collection's
                // flag as it was.
                if (value && HostCollection != null)
                {
                    HostCollection.IsChanged = true;
                }
            }
        }

        public bool IsUnmapped
        {
            // The test is by reference, so only the shared Unmapped instance counts, not another
            // description that looks equal.
            get { return ReferenceEquals(RemapedTo, GamepadButtonDescription.Unmapped); }
        }

        public bool IsRemaped
        {
            // For a binding of A, RemapedTo set to B's description reads remapped; A's own
            // description, null or Unmapped do not.
            get { return RemapedTo != null && !IsUnmapped && RemapedTo.Button != GamepadButton; }
        }

        public bool IsRemapedOrUnmapped
        {
            get { return IsRemaped || IsUnmapped; }
        }

        public bool IsStickDirection
        {
            get { return GamepadButton.IsAnyStickDirection(); }
        }

        public bool IsAnyGyroTiltDirection
        {
            get { return GamepadButton.IsAnyGyroTiltDirection(); }
        }

        public bool IsAnyActivatorVirtualMappingPresent
        {
            get { return ActivatorXBBindingDictionary.Values.Any(x => x.IsVirtualMappingPresent); }
        }

        public bool IsAnyNonSingleActivatorVirtualMappingPresent
        {
            // Like IsAnyActivatorVirtualMappingPresent, but the Single activator is left out.
            get { return ActivatorXBBindingDictionary.Any(x => x.Key != ActivatorType.Single && x.Value.IsVirtualMappingPresent); }
        }

        public bool IsAnyActivatorDescriptionPresent
        {
            get { return ActivatorXBBindingDictionary.Values.Any(x => x.IsDescriptionPresent); }
        }

        public bool IsAnyMacroSequenceNeedLicence
        {
            get { return ActivatorXBBindingDictionary.Values.Any(x => x.IsMacroSequenceNeedLicence); }
        }

        public bool IsAnyCompilerTurboFlagPresent
        {
            get { return ActivatorXBBindingDictionary.Values.Any(x => x.turboFlagForCompiler); }
        }

        public bool IsAnyCompilerToggleFlagPresent
        {
            get { return ActivatorXBBindingDictionary.Values.Any(x => x.toggleFlagForCompiler); }
        }

        public bool IsAnyTogglePresent
        {
            get { return ActivatorXBBindingDictionary.Values.Any(x => x.IsToggle); }
        }

        public bool IsCompiledPressMacroBytesNotNull
        {
            get { return CompiledPressMacroBytes != null; }
        }

        /// <summary>
        /// Whether the release macro ends by stopping the press macro, resetting and returning.
        /// </summary>
        public bool IsMacroStopPressMacroResetAndRet()
        {
            // Only the last byte is read; a null or empty array gives false rather than indexing
            // out of range.
            return CompiledReleaseMacroBytes != null && CompiledReleaseMacroBytes.Length > 0 &&
                   CompiledReleaseMacroBytes[CompiledReleaseMacroBytes.Length - 1] == (byte)REWASD_MACRO_COMMAND.m_stop_press_macro_reset_and_ret;
        }

        /// <summary>
        /// Swaps only the release array reference; the press bytes and the counters keep their
        /// values.
        /// </summary>
        public void ReplaceReleaseMacroBytes(byte[] releaseMacroBytes)
        {
            CompiledReleaseMacroBytes = releaseMacroBytes;
        }

        /// <summary>
        /// A copy with its own activators, for the same host collection.
        /// </summary>
        public XBBinding Clone()
        {
            // RemapedTo is passed explicitly so the clone keeps an unmapped or remapped state. The
            // byte arrays are assigned by reference, so the clone and the source share them.
            XBBinding clone = new XBBinding(HostCollection, GamepadButtonDescription, RemapedTo)
            {
                KeyScanCode = KeyScanCode,
                FeatureFlags = FeatureFlags,
                MacroCounter = MacroCounter,
                ZeroRumbleCounter = ZeroRumbleCounter,
                CompiledPressMacroBytes = CompiledPressMacroBytes,
                CompiledReleaseMacroBytes = CompiledReleaseMacroBytes
            };
            // Emptied first so that Add below meets no key the new dictionary may already hold,
            // leaving only clones of this binding's activators.
            clone.ActivatorXBBindingDictionary.Clear();
            foreach (var pair in ActivatorXBBindingDictionary)
            {
                clone.ActivatorXBBindingDictionary.Add(pair.Key, pair.Value.Clone());
            }
            return clone;
        }
    }
}
