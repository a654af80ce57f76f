/*
 * Base for built-in commands, adding a numeric CommandId to the mapping data. A static table,
 * built once when the type is first used, holds one instance of each built-in command. Two typed
 * accessors pick entries out of that table by array position. Serialization extends the base by
 * writing and reading CommandId.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands
{
    [Serializable]
    public abstract partial class BaseRewasdUserCommand : BaseRewasdMapping
    {
        public int CommandId { get; set; }

        /// <summary>
        /// Position 3 holds the entry with id 4; if the table is reordered, this cast can fail or
        /// return a different command.
        /// </summary>
        public static SimpleServiceUserCommand SwitchGyroAxis {
            get {
                return (SimpleServiceUserCommand)REWASD_USER_COMMAND_TABLE[3];
            }
        }

        /// <summary>
        /// Position 4 holds the entry with id 5; this depends on the table order in the same way.
        /// </summary>
        public static SimpleServiceUserCommand ResetTilt {
            get {
                return (SimpleServiceUserCommand)REWASD_USER_COMMAND_TABLE[4];
            }
        }

        /// <summary>
        /// Array order does not follow CommandId: id 13 comes before ids 10 to 12, so lookups by id
        /// must search CommandId and not index the array. Building the macro entry calls
        /// KeyScanCodeV2.FindKeyScanCodeByKey while this type is being initialized.
        /// </summary>
        public static readonly BaseRewasdUserCommand[] REWASD_USER_COMMAND_TABLE = new BaseRewasdUserCommand[]
        {
            new RemapOffCommand(1,"Turn remap off", 11658, "UriBtnUnmapped"),
            new SimpleServiceUserCommand(2,"Turn wireless joystick off", 11659, "UriUserCommandTurnGamepadOff", RewasdUserServiceCommand.TurnWirelessGamepadOff, 11826),
            new CMDUserCommand(3,"Close reWASD GUI", 11660, "Remove",  "taskkill /im reWASD.exe"),
            new SimpleServiceUserCommand(4,"Switch gyro steering axis", 11661, "UriUserCommandGyroSwitch", RewasdUserServiceCommand.GyroSwitch, 0),
            new SimpleServiceUserCommand(5,"Reset Tilt", 11662, "UriUserCommandTiltReset", RewasdUserServiceCommand.TiltReset, 0),
            new SimpleServiceUserCommand(6,"Toggle Gyro On/Off", 11663, "UriUserCommandToggleGyro", RewasdUserServiceCommand.GyroTiltToggleOnOff, 0),
            new CMDUserCommand(7,"Log out", 11664, "UriUserCommandLogout", "shutdown -l"),
            new CMDUserCommand(8, "Shut down", 11665, "UriKeyScanCodePower", "shutdown -s"),
            new SendComputerToSleepCommand(9,"Sleep", 11666,"UriKeyScanCodeSleep"),
            new SendComputerToHibernationCommand(13, "Hibernate", 11667, "UriUserCommandHibernate"),
            new MacroUserCommand(10, "Turn Anti-boss mode", 11668, "UriUserCommandAntibossMode", new List<BaseRewasdMapping>() {
                KeyScanCodeV2.FindKeyScanCodeByKey(System.Windows.Input.Key.LWin),
                KeyScanCodeV2.FindKeyScanCodeByKey(System.Windows.Input.Key.D),
                KeyScanCodeV2.FindKeyScanCodeByKey(System.Windows.Input.Key.VolumeMute),
            }),
            new TakeScreenshotCommand(11, "Take a screenshot", 11669, "UriUserCommandScreenshot"),
            new KillActiveTaskCommand(12, "Close an active task", 11670, "UriUserCommandCloseTask"),
        };

        protected BaseRewasdUserCommand()
        {

        }

        /// <summary>
        /// Reads CommandId after the base has restored Description; if the entry is absent,
        /// CommandId stays 0.
        /// </summary>
        public BaseRewasdUserCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            foreach(SerializationEntry entry in info)
            {
                switch(entry.Name)
                {
                    case "CommandId":
                        {
                            CommandId = (int)info.GetValue(entry.Name, typeof(int));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Base entries are written first, and CommandId is added after them.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("CommandId", CommandId);
        }
    }
}
