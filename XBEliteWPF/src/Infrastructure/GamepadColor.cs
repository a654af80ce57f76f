/*
 * Lists fifteen controller colours; each member carries its hex RGB in Value, fallback display
 * text in Description and a string resource id in LocalizedDescription.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using JalraLia.NET.Common.Utils.ExtensionMethods;

namespace XBEliteWPF.Infrastructure
{
/// <summary>
/// Value holds the hex RGB. Declaration order sets the numbers: Color15 is 11 and Color12 is 12.
/// Moving a line renumbers the colours after it.
/// </summary>
public enum GamepadColor
{
  /// <summary>
  /// Color1 is 0, so it is what an unset GamepadColor field holds; the order of attributes within a
  /// line has no effect.
  /// </summary>
  [LocalizedDescription (11755)] [Value ("#FFE795")] [Description ("Remapped")] Color1,
  [LocalizedDescription (11756)] [Value ("#FFE058")] [Description ("Pikachu")] Color2,
  [LocalizedDescription (11757)] [Value ("#FF9956")] [Description ("Leeloo Dallas")] Color3,
  [LocalizedDescription (11758)] [Value ("#BE7C4E")] [Description ("Mr Hankey")] Color4,
  [Value ("#AC0046")] [Description ("Shiraz")] [LocalizedDescription (11759)] Color5,
  [LocalizedDescription (11760)] [Description ("Angry Birds")] [Value ("#EF5765")] Color6,
  [LocalizedDescription (11761)] [Description ("Cat Toe Bean")] [Value ("#FF91BB")] Color7,
  [LocalizedDescription (11762)] [Description ("Turanga Leela")] [Value ("#B788EC")] Color8,
  [LocalizedDescription (11763)] [Description ("Smurf")] [Value ("#41A4DA")] Color9,
  [Value ("#6FDCFE")] [LocalizedDescription (11764)] [Description ("Avatar")] Color10,
  [Value ("#A6B200")] [LocalizedDescription (11765)] [Description ("Shrek")] Color11,
  /// <summary>
  /// Its resource id 11775 sits outside the 11755 to 11768 run the other colours use.
  /// </summary>
  [LocalizedDescription (11775)] [Description ("Dark Field")] [Value ("#007508")] Color15,
  [Description ("Bugs Bunny")] [Value ("#C8C8C8")] [LocalizedDescription (11766)] Color12,
  [Description ("Darth Vader")] [LocalizedDescription (11767)] [Value ("#000000")] Color13,
  /// <summary>
  /// The escaped apostrophe yields a plain apostrophe; as the last member, Color14 is 14.
  /// </summary>
  [LocalizedDescription (11768)] [Value ("#FFFFFF")] [Description ("Haters\' Tears")] Color14,
}
}
