/*
 * Names gamepad button, hat, stick and trigger positions as int values, with Xbox button names
 * declared as aliases of the generic entries so both names give the same number.
 */
namespace MiraRen
{
    /// <summary>
    /// Values run from 0 to 53 and are consecutive apart from one gap. They are not powers of two,
    /// so combining members with bitwise OR gives no meaningful value.
    /// </summary>
    public enum JALRALIA_HID_BUTTON : int {
        
        JalraLiaHidButton1 = 0,
        
        JalraLiaHidButton2 = 1,
        
        JalraLiaHidButton3 = 2,
        
        JalraLiaHidButton4 = 3,
        
        JalraLiaHidButton5 = 4,
        
        JalraLiaHidButton6 = 5,
        
        JalraLiaHidButton7 = 6,
        
        JalraLiaHidButton8 = 7,
        
        JalraLiaHidButton9 = 8,
        
        JalraLiaHidButton10 = 9,
        
        JalraLiaHidButton11 = 10,
        
        JalraLiaHidButton12 = 11,
        
        JalraLiaHidButton13 = 12,
        
        JalraLiaHidButton14 = 13,
        
        JalraLiaHidButton15 = 14,
        
        JalraLiaHidButton16 = 15,
        
        JalraLiaHidButton17 = 16,
        
        JalraLiaHidButton18 = 17,
        
        JalraLiaHidButton19 = 18,
        
        JalraLiaHidButton20 = 19,
        
        JalraLiaHidButton21 = 20,
        
        JalraLiaHidButton22 = 21,
        
        JalraLiaHidButton23 = 22,
        
        JalraLiaHidButton24 = 23,
        
        /// <summary>
        /// The four hat directions follow the 24 numbered buttons and take the values 24 to 27.
        /// </summary>
        JalraLiaHidButtonHatUp = 24,
        
        JalraLiaHidButtonHatDown = 25,
        
        JalraLiaHidButtonHatLeft = 26,
        
        JalraLiaHidButtonHatRight = 27,
        
        /// <summary>
        /// No member holds 28 to 31. Casting one of those ints gives an unnamed value, for which
        /// Enum.IsDefined returns false.
        /// </summary>
        JalraLiaHidButtonLeftStickLow = 32,
        
        JalraLiaHidButtonLeftStickMed = 33,
        
        JalraLiaHidButtonLeftStickHigh = 34,
        
        JalraLiaHidButtonLeftStickUp = 35,
        
        JalraLiaHidButtonLeftStickDown = 36,
        
        JalraLiaHidButtonLeftStickLeft = 37,
        
        JalraLiaHidButtonLeftStickRight = 38,
        
        JalraLiaHidButtonRightStickLow = 39,
        
        JalraLiaHidButtonRightStickMed = 40,
        
        JalraLiaHidButtonRightStickHigh = 41,
        
        JalraLiaHidButtonRightStickUp = 42,
        
        JalraLiaHidButtonRightStickDown = 43,
        
        JalraLiaHidButtonRightStickLeft = 44,
        
        JalraLiaHidButtonRightStickRight = 45,
        
        /// <summary>
        /// Each trigger has three zone members and a plain trigger member, so four values per side,
        /// while each stick has seven.
        /// </summary>
        JalraLiaHidButtonLeftTriggerLow = 46,
        
        JalraLiaHidButtonLeftTriggerMed = 47,
        
        JalraLiaHidButtonLeftTriggerHigh = 48,
        
        JalraLiaHidButtonLeftTrigger = 49,
        
        JalraLiaHidButtonRightTriggerLow = 50,
        
        JalraLiaHidButtonRightTriggerMed = 51,
        
        JalraLiaHidButtonRightTriggerHigh = 52,
        
        JalraLiaHidButtonRightTrigger = 53,
    
        /// <summary>
        /// Aliases reuse the generic values. For example, JalraLiaXboxButtonA equals
        /// JalraLiaHidButton1 (0), and neither comparing nor casting can tell an alias from its
        /// original.
        /// </summary>
        JalraLiaXboxButtonA = JALRALIA_HID_BUTTON.JalraLiaHidButton1,
    
        JalraLiaXboxButtonB = JALRALIA_HID_BUTTON.JalraLiaHidButton2,
    
        JalraLiaXboxButtonX = JALRALIA_HID_BUTTON.JalraLiaHidButton3,
    
        JalraLiaXboxButtonY = JALRALIA_HID_BUTTON.JalraLiaHidButton4,
    
        JalraLiaXboxButtonLS = JALRALIA_HID_BUTTON.JalraLiaHidButton5,
    
        JalraLiaXboxButtonRS = JALRALIA_HID_BUTTON.JalraLiaHidButton6,
    
        /// <summary>
        /// Back and View both equal button 7 (6), and Start and Menu below both equal button 8 (7).
        /// ToString on such a value may return either name, and a switch cannot list both names as
        /// separate cases.
        /// </summary>
        JalraLiaXboxButtonBack = JALRALIA_HID_BUTTON.JalraLiaHidButton7,
    
        JalraLiaXboxButtonView = JALRALIA_HID_BUTTON.JalraLiaHidButton7,
    
        JalraLiaXboxButtonStart = JALRALIA_HID_BUTTON.JalraLiaHidButton8,
    
        JalraLiaXboxButtonMenu = JALRALIA_HID_BUTTON.JalraLiaHidButton8,
    
        JalraLiaXboxButtonLTMB = JALRALIA_HID_BUTTON.JalraLiaHidButton9,
    
        JalraLiaXboxButtonRTMB = JALRALIA_HID_BUTTON.JalraLiaHidButton10,
    
        JalraLiaXboxButtonGuide = JALRALIA_HID_BUTTON.JalraLiaHidButton11,
    
        JalraLiaXboxButtonConnect = JALRALIA_HID_BUTTON.JalraLiaHidButton12,
    
        JalraLiaXboxButtonLUP = JALRALIA_HID_BUTTON.JalraLiaHidButton13,
    
        JalraLiaXboxButtonRUP = JALRALIA_HID_BUTTON.JalraLiaHidButton14,
    
        JalraLiaXboxButtonLLP = JALRALIA_HID_BUTTON.JalraLiaHidButton15,
    
        JalraLiaXboxButtonRLP = JALRALIA_HID_BUTTON.JalraLiaHidButton16,
    
        /// <summary>
        /// Slot and Lock map to buttons 17 and 18. Buttons 19 to 24 have no Xbox name.
        /// </summary>
        JalraLiaXboxButtonSlot = JALRALIA_HID_BUTTON.JalraLiaHidButton17,
    
        JalraLiaXboxButtonLock = JALRALIA_HID_BUTTON.JalraLiaHidButton18,
    
        /// <summary>
        /// The D-pad names alias the hat entries, 24 to 27, not numbered buttons.
        /// </summary>
        JalraLiaXboxButtonDpadUp = JALRALIA_HID_BUTTON.JalraLiaHidButtonHatUp,
    
        JalraLiaXboxButtonDpadDown = JALRALIA_HID_BUTTON.JalraLiaHidButtonHatDown,
    
        JalraLiaXboxButtonDpadLeft = JALRALIA_HID_BUTTON.JalraLiaHidButtonHatLeft,
    
        JalraLiaXboxButtonDpadRight = JALRALIA_HID_BUTTON.JalraLiaHidButtonHatRight,
    }
}
