using System.Collections.Generic;
using reWASDConfigJSON_3_0;
using Xunit;

namespace XBEliteWPF.Tests
{
    public class ConfigDataTests
    {
        [Fact]
        public void WrittenConfigReadsBackWithTheFieldsTheReadersUse()
        {
            var root = new RewasdJson
            {
                SchemaVersion = 3.0,
                Config = new RewasdJsonConfig { AppName = "game" },
                Devices = new Devices { Hardware = new List<HardwareDevice> { new HardwareDevice { Id = 1, Name = "gamepad" } } },
                Shifts = new List<Shift>(),
                Masks = new List<Mask> { new Mask { MaskMask = new MaskMask { Id = 1, Set = new List<Set> { new Set { DeviceId = 1, ButtonId = 7 } } } } },
                Mappings = new List<Mapping>
                {
                    new Mapping
                    {
                        Condition = new Condition
                        {
                            ShiftId = 1,
                            Mask = new ConditionMask { Id = 1, Activator = new Activator { Type = ActivatorType.Long, Mode = Mode.HoldUntilRelease } },
                        },
                        Macros = new List<RewasdJso>
                        {
                            new RewasdJso { Keyboard = new MacroKeyboard { ButtonId = 30, Action = Action.Down } },
                            new RewasdJso { Mouse = new MacroMouse { Wheel = Direction.Up } },
                        },
                    },
                },
            };
            // A new shift layer is added as its content, as WriteBindingsToFile does.
            root.Shifts.Add(new ShiftShift { Id = 1, Type = ShiftType.Toggle });

            var json = root.ToJson();
            var read = RewasdJson.FromJson(json);

            Assert.Equal(3.0, read.SchemaVersion);
            Assert.Equal("game", read.Config.AppName);
            Assert.Equal("gamepad", read.Devices.Hardware[0].Name);
            Assert.Equal(1, read.Shifts[0].ShiftShift.Id);
            Assert.Equal(ShiftType.Toggle, read.Shifts[0].ShiftShift.Type);
            Assert.Equal(7, read.Masks[0].MaskMask.Set[0].ButtonId);
            var mapping = read.Mappings[0];
            Assert.Equal(1, mapping.Condition.ShiftId);
            Assert.Equal(ActivatorType.Long, mapping.Condition.Mask.Activator.Type);
            Assert.Equal(Mode.HoldUntilRelease, mapping.Condition.Mask.Activator.Mode);
            Assert.Equal(30, mapping.Macros[0].Keyboard.ButtonId);
            Assert.Equal(Action.Down, mapping.Macros[0].Keyboard.Action);
            Assert.Null(mapping.Macros[0].Mouse);
            Assert.Equal(Direction.Up, mapping.Macros[1].Mouse.Wheel);
            // Nulls are left out of the file.
            Assert.DoesNotContain("userCommands", json);
            Assert.DoesNotContain("\"direction\"", json);
        }
    }
}
