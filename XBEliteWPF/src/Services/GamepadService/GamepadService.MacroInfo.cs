using System.Collections.Generic;

namespace XBEliteWPF.Services
{
    public partial class GamepadService
    {
        /// <summary>
        /// What the macros of an applied config are like, gathered by XBUtils.PopulateMacroInfo
        /// while the config compiles, for the profile-applied statistics: per activator type the
        /// longest macro of each sequence type, the longest macro of each activator, and the
        /// number of macros of more than one item.
        /// </summary>
        public class MacroInfo
        {
            public class MacroTypeInfo
            {
                public string Name { get; }
                public int MaxToggleLength { get; set; }
                public int MaxHoldUntilReleaseLength { get; set; }
                public int MaxOnetimeLength { get; set; }
                public int MaxRepeatLength { get; set; }
                public int MaxTurboLength { get; set; }

                public MacroTypeInfo(string name)
                {
                    Name = name;
                }
            }

            public bool IsMacroPresent { get; set; }
            public List<MacroTypeInfo> MacroTypes { get; } = new List<MacroTypeInfo>();
            public int LongActivatorMaxLength { get; set; }
            public int DoubleActivatorMaxLength { get; set; }
            public int TripleActivatorMaxLength { get; set; }
            public int StartActivatorMaxLength { get; set; }
            public int ReleaseActivatorMaxLength { get; set; }
            public int LongMacroAmount { get; set; }
        }
    }
}
