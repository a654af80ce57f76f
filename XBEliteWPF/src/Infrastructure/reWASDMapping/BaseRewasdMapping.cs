/*
 * Abstract base for every target that an input can be mapped to, such as keys, gamepad, mouse and
 * user commands. It stores the description strings, key category and tags, and at construction
 * looks up a vector drawing and an icon by resource name in the WPF application resources. The
 * kind flags default to false for subclasses to override, while IsNotMapped and IsDoNotInherit
 * test identity against two shared KeyScanCodeV2 instances. Custom serialization writes and
 * restores only Description; everything else comes from the constructors or keeps its default.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.reWASDMapping
{
    [Serializable]
    public abstract class BaseRewasdMapping : NotifyPropertyChangedObject, ISerializable
    {
        public string Description { get; set; }
        public string AltDescription { get; set; }
        public string ShortFriendlyName { get; set; }
        public string DrawingResourceName { get; set; }
        public string ImageSourceResourceName { get; set; }
        public PCKeyCategory PCKeyCategory { get; set; }
        public List<ControllerButtonTag> ControllerButtonTags { get; set; }
        private Drawing _svgUri;
        private ImageSource _ico;
        /// <summary>
        /// The setter compares references and returns early when the same Drawing is assigned
        /// again, so no change notification is raised.
        /// </summary>
        public Drawing SVGUri {
            get {
                return _svgUri;
            }
            set {
                if(_svgUri == value) { return; }
                _svgUri = value;
                OnPropertyChanged(nameof(SVGUri));
            }
        }

        public ImageSource Ico {
            get {
                return _ico;
            }
            set {
                if(_ico == value) { return; }
                _ico = value;
                OnPropertyChanged(nameof(Ico));
            }
        }

        public bool IsUserCommand {
            get {
                return this is BaseRewasdUserCommand;
            }
        }

        public bool IsBlacklist {
            get {
                return PCKeyCategory == PCKeyCategory.Blacklist;
            }
        }

        public bool IsVirtualKeyBindVisible {
            get {
                // This is true for NoMap, for any mapping with no drawing, and for any mapping
                // where IsMappedToNumKey holds; it is false only for a mapping that has a drawing,
                // is not NoMap and is not a numeric key.
                return !((SVGUri != null || IsNotMapped) && !IsMappedToNumKey) || IsNotMapped;
            }
        }

        public virtual bool IsKeyboard {
            get {
                return false;
            }
        }

        public virtual bool IsGamepad {
            get {
                return false;
            }
        }

        public virtual bool IsGamepadStick {
            get {
                return false;
            }
        }

        public virtual bool IsMouse {
            get {
                return false;
            }
        }

        public virtual bool IsVirtualTouchpadSwipeOrZoom {
            get {
                return false;
            }
        }

        public virtual bool IsVirtualTouchpad {
            get {
                return false;
            }
        }

        public virtual bool IsMouseDigital {
            get {
                return false;
            }
        }

        public virtual bool IsMouseDirection {
            get {
                return false;
            }
        }

        public virtual bool IsMouseWheel {
            get {
                return false;
            }
        }

        public virtual bool IsMappedToNumKey {
            get {
                return false;
            }
        }

        public virtual bool IsNotMapped {
            get {
                // This is reference identity, so a separately built or deserialized object with
                // the same description does not count as NoMap.
                return ReferenceEquals(this, KeyScanCodeV2.NoMap);
            }
        }

        public virtual bool IsDoNotInherit {
            get {
                return ReferenceEquals(this, KeyScanCodeV2.NoInheritance);
            }
        }

        public virtual bool IsShowAnnotation {
            get {
                return !IsNotMapped && !IsDoNotInherit;
            }
        }

        public string FriendlyName
        {
            get
            {
                // A string id of -1 means the stored text is used; any other id makes each read a
                // fresh localization lookup, and the setter's value is then never returned.
                if(_displayNameStrId == -1) { return _friendlyName; }
                return JalraLia.NET.Common.Localization.DTLocalization.GetString(_displayNameStrId);
            }
            set
            {
                _friendlyName = value;
            }
        }

        public Localizable ToolTip { get; set; }

        private string _friendlyName;

        private int _displayNameStrId = -1;

        public BaseRewasdMapping(string desc, string altDesc = null, string friendlyName = null, string shortFriendlyName = null,
            PCKeyCategory keyCategory = PCKeyCategory.Normal, string imageSourceResourceName = null, string drawingResourceName = null,
            int displayNameStrId = -1)
        {
            Description = desc;
            AltDescription = altDesc;
            PCKeyCategory = keyCategory;
            ImageSourceResourceName = imageSourceResourceName;
            DrawingResourceName = drawingResourceName;

            // The friendly text is written before the string id is assigned; the setter touches
            // only the field, so this order does not change what is stored.
            FriendlyName = friendlyName ?? Description;
            _displayNameStrId = displayNameStrId;
            // The id is already in place here, so when an id is given the default short name is
            // the localized text captured once, not the raw description.
            ShortFriendlyName = shortFriendlyName ?? FriendlyName;

            // These virtual calls run before any derived constructor body, so overrides see only
            // what this constructor has already set.
            InitSVGUriFromAppResources();
            InitIcoFromAppResources();
        }

        protected virtual void InitIcoFromAppResources() {
            if(string.IsNullOrEmpty(ImageSourceResourceName)) { return; }
            // Requires Application.Current; a missing resource or one that is not an ImageSource
            // leaves Ico null.
            Ico = Application.Current.TryFindResource(ImageSourceResourceName) as ImageSource;
        }

        protected virtual void InitSVGUriFromAppResources() {
            if(string.IsNullOrEmpty(DrawingResourceName)) { return; }
            SVGUri = Application.Current.TryFindResource(DrawingResourceName) as Drawing;
        }

        /// <summary>
        /// Leaves every string null, the string id at -1, and loads no drawing or icon.
        /// </summary>
        protected BaseRewasdMapping()
        {

        }

        /// <summary>
        /// Entries other than Description are ignored, and resources are not looked up, so a
        /// deserialized object has no SVGUri, Ico or FriendlyName.
        /// </summary>
        protected BaseRewasdMapping(SerializationInfo info, StreamingContext context)
        {
            foreach(SerializationEntry entry in info)
            {
                switch(entry.Name)
                {
                    case "Description":
                        {
                            Description = (string)info.GetValue(entry.Name, typeof(string));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Derived types call this first and then add their own entries, as BaseRewasdUserCommand
        /// does with CommandId.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Description", Description);
        }
    }
}
