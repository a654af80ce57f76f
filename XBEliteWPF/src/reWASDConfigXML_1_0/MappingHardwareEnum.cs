namespace reWASDConfigXML_1_0
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    public enum MappingHardwareEnum {
        
        /// <remarks/>
        REWASD_NONE = 0,
        
        /// <remarks/>
        REWASD_UNMAPPED = 1,
        
        /// <remarks/>
        REWASD_MENU = 2,
        
        /// <remarks/>
        REWASD_VIEW = 3,
        
        /// <remarks/>
        REWASD_A = 4,
        
        /// <remarks/>
        REWASD_B = 5,
        
        /// <remarks/>
        REWASD_X = 6,
        
        /// <remarks/>
        REWASD_Y = 7,
        
        /// <remarks/>
        REWASD_DPAD_UP = 8,
        
        /// <remarks/>
        REWASD_DPAD_DOWN = 9,
        
        /// <remarks/>
        REWASD_DPAD_LEFT = 10,
        
        /// <remarks/>
        REWASD_DPAD_RIGHT = 11,
        
        /// <remarks/>
        REWASD_LEFT_SHOULDER = 12,
        
        /// <remarks/>
        REWASD_RIGHT_SHOULDER = 13,
        
        /// <remarks/>
        REWASD_LEFT_THUMBSTICK = 14,
        
        /// <remarks/>
        REWASD_RIGHT_THUMBSTICK = 15,
        
        /// <remarks/>
        REWASD_LEFT_TRIGGER = 16,
        
        /// <remarks/>
        REWASD_RIGHT_TRIGGER = 17,
    }
}
