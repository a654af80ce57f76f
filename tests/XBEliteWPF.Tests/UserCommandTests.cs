/*
 * Checks user commands on two paths: compiled into a profile's macro bytes, and run when the
 * service's macro command message arrives. The first test saves bindings to a temporary config
 * file and compiles them into slot 1 for an Xbox One controller. It then reads each button's press
 * macro through its activator entry. The second swaps the executable commands in the shared static
 * command table for counting ones and restores the table afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using BelsaZo;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.MacroCompilers;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.XBUtil;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// User commands mapped to buttons: compiled into the profile, and carried out by the program
    /// on the service's macro command message.
    /// </summary>
    [Collection("ServiceStandIn")]
    public class UserCommandTests : ConnectedAppTest
    {
        /// <summary>
        /// Not readonly because the compiler call passes it by ref, which C# does not allow for a
        /// readonly field outside a constructor.
        /// </summary>
        private IConfigFileService _configFileService = new ConfigFileService();
        /// <summary>
        /// A new GUID per test instance keeps repeated runs from sharing one config file.
        /// </summary>
        private readonly string _configPath = Path.Combine(Path.GetTempPath(), "UserCommandTests-" + Guid.NewGuid().ToString("N") + ".rewasd");

        public UserCommandTests(ServiceStandInFixture standIn)
            : base(standIn)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes the config file the compile test writes; File.Delete does not throw when the
            // file was never created.
            File.Delete(_configPath);
        }

        private static BaseRewasdUserCommand Command(int id)
        {
            // Single throws unless exactly one table entry has the id, so a missing or duplicated
            // id fails the calling test.
            return BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.Single(x => x.CommandId == id);
        }

        /// <summary>
        /// The press macro of a button's activator entry (its code + 1, marked with bit 15) in the
        /// main mode.
        /// </summary>
        private static byte[] Press(REWASD_CONTROLLER_PROFILE profile, GamepadButton button)
        {
            // The activator key code is the button's index plus one with bit 15 set; for index 0
            // that is 0x8001.
            int code = XBUtils.GetGamepadButtonIndex(button, ControllerTypeEnum.XboxOne) + 1;
            REWASD_BUTTON_MACRO entry = profile.Buttons.First(x => x.KeyCode != null && x.KeyCode[0] == (0x8000 | code) && x.Mode == 0);
            // The press macro is the slice of the macro buffer from PressMacro up to ReleaseMacro,
            // so it ends where the release macro begins.
            return profile.Macros.Skip((int)entry.PressMacro).Take((int)(entry.ReleaseMacro - entry.PressMacro)).ToArray();
        }

        private static byte[] Step(REWASD_MACRO_COMMAND command, Key key)
        {
            // Each key step is two bytes: the command, then the key's index in the scan code table
            // rather than its scan code.
            return new[] { (byte)command, (byte)KeyScanCodeV2.GetIndex(KeyScanCodeV2.FindKeyScanCodeByKey(key)) };
        }

        [Fact]
        public void UserCommandsOnButtonsCompileToTheirKeysPowerDownAndBroadcast()
        {
            var wrappers = XBUtils.CreateDefaultCollectionXBBindingWrappers();
            var shifts = XBUtils.CreateDefaultShiftModificatorsCollection();
            var gamepad = wrappers.FindGamepadCollection(0).MainXBBindingCollection;
            gamepad[GamepadButton.BUTTON_1].SingleActivator.MappedKey = Command(10);
            gamepad[GamepadButton.BUTTON_2].SingleActivator.MappedKey = Command(2);
            gamepad[GamepadButton.BUTTON_3].SingleActivator.MappedKey = Command(11);
            Assert.True(_configFileService.SaveConfigFile(_configPath, ref wrappers, ref shifts));
            var xbox = new ControllerProfileInfoCollection { ControllerFamily = ControllerFamily.Gamepad };
            xbox.ControllerProfileInfos[0].ControllerType = ControllerTypeEnum.XboxOne;
            xbox.ControllerProfileInfos[0].Id = 4660;
            var profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            uint macroCounter = 0;

            // They are built-in commands, not macros of the user's: no licensed feature is needed.
            Assert.True(MacroCompiler.CompileConfigToControllerProfileSlot(ref _configFileService, ref profile, ref macroCounter, Slot.Slot1, _configPath,
                out bool needMacroFeature, out _, out _, out _, out _, 0, new LicenseData(), out _, out _, false, new[] { xbox }, null, false));

            Assert.False(needMacroFeature);
            // A pause step is the command followed by the two bytes 1 and 0, and one follows each
            // key down.
            byte[] pause = { (byte)REWASD_MACRO_COMMAND.m_pause_ushort, 1, 0 };
            // Command 10 compiles to holding Windows and D, tapping Volume Mute, then releasing
            // the held keys in reverse order.
            Assert.Equal(new[]
            {
                Step(REWASD_MACRO_COMMAND.m_key_down, Key.LWin), pause, Step(REWASD_MACRO_COMMAND.m_key_down, Key.D), pause,
                Step(REWASD_MACRO_COMMAND.m_key_down, Key.VolumeMute), pause, Step(REWASD_MACRO_COMMAND.m_key_up, Key.VolumeMute),
                Step(REWASD_MACRO_COMMAND.m_key_up, Key.D), Step(REWASD_MACRO_COMMAND.m_key_up, Key.LWin)
            }.SelectMany(x => x), Press(profile, GamepadButton.BUTTON_1));
            Assert.Equal(new[] { (byte)REWASD_MACRO_COMMAND.m_power_down }, Press(profile, GamepadButton.BUTTON_2));
            // The broadcast step carries the command's own id, 11, in its two argument bytes.
            Assert.Equal(new byte[] { (byte)REWASD_MACRO_COMMAND.m_broadcast, 11, 0 }, Press(profile, GamepadButton.BUTTON_3));
        }

        /// <summary>
        /// The tests' own executable command, which only counts its runs.
        /// </summary>
        private class CountingCommand : BaseExecutableRewasdUserCommand
        {
            public int Runs;

            public CountingCommand(int id)
                : base(id, "", 0, "")
            {
            }

            public override bool Execute()
            {
                Runs++;
                return true;
            }
        }

        [Fact]
        public void TheMacroCommandMessageRunsTheCommandWithItsIdAndIgnoresAnUnknownId()
        {
            BaseRewasdUserCommand[] table = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE;
            // The table is a shared static array changed entry by entry, so a shallow copy is kept
            // and copied back in the finally block, leaving other tests the real commands even
            // when an assertion fails.
            BaseRewasdUserCommand[] saved = (BaseRewasdUserCommand[])table.Clone();
            try
            {
                // Every command that acts on the machine gives way to a counting one with its id.
                for (int i = 0; i < table.Length; i++)
                {
                    // Only executable commands are replaced, each keeping its id so a lookup by id
                    // still finds exactly one entry.
                    if (table[i] is BaseExecutableRewasdUserCommand)
                    {
                        table[i] = new CountingCommand(table[i].CommandId);
                    }
                }
                CountingCommand hibernate = (CountingCommand)table.Single(x => x.CommandId == 13);

                // ExecuteUserCommand returns the command it found and ran, and null for an id with
                // no entry, as 99 has here.
                Assert.Same(hibernate, WindowsMessageProcessor.ExecuteUserCommand(13));
                Assert.Null(WindowsMessageProcessor.ExecuteUserCommand(99));

                Assert.Equal(1, hibernate.Runs);
                // A total of one shows the unknown id ran nothing and no command ran besides the
                // one with id 13.
                Assert.Equal(1, table.OfType<CountingCommand>().Sum(x => x.Runs));
            }
            finally
            {
                Array.Copy(saved, table, table.Length);
            }
        }
    }
}
