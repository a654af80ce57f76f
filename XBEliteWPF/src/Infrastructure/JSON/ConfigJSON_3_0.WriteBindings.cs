/*
 * Builds a 3.0-schema JSON tree from the binding collections and the four shift modifiers, then
 * writes it to a file. WriteBindingsToFile first fills config metadata and shift entries. It then
 * writes gamepads, keyboards and mice, each followed by their mask devices, while threading
 * running device and peripheral indices and a shared item id counter through the helpers. After
 * writing the masks and their bindings, it links each shift to a hardware device id and prunes
 * unused shifts, groups, empty lists and bare gamepad entries. Only then does it serialize the
 * tree and save it through the SaveToFile pair. CreateVirtualStickCompensation builds a relative,
 * compensating stick preset for one gamepad axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using XBEliteWPF.Infrastructure.KeyBindings;
using XBEliteWPF.Enums;
using reWASDConfigJSON_3_0;
using XBEliteWPF.Infrastructure.KeyBindings.ShiftModificators;
using XBEliteWPF.Infrastructure.KeyBindings.Mask;
using XBEliteWPF.Utils;
using JalraLia.NET.Common.Utils;
using System.Windows.Input;
using XBEliteWPF.Utils.XBUtil;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Services;

namespace XBEliteWPF.Infrastructure.JSON
{
  public partial class ConfigJSON_3_0
  {
    /// <summary>
    /// Returns false if there are not exactly four shift modifiers or if any required JSON node or
    /// writing step fails; exception is set only by the final file save, so an early false leaves
    /// it null.
    /// </summary>
    public bool WriteBindingsToFile(string fileName, ref MainXBBindingCollectionWrapperCollection bindingsCollections, ref ShiftModificatorDictionary shiftModificators, out Exception exception)
    {
      // deviceIndex numbers hardware devices across all families in write order; peripheralIndex
      // numbers keyboard and mouse groups; deviceItemId starts at 1 and is passed by ref so every
      // helper continues one shared numbering.
      byte deviceIndex = 0x00;
      byte peripheralIndex = 0x00;
      uint deviceItemId = 1;

      exception = null;

      // Exactly four are required because the pruning loop near the end checks shift ids 1 to 4.
      if (shiftModificators.Count != 4)
      {
        return false;
      }

      //Root of json tree, new for each write
      _reWASDconfigJson = JsonCreate();
      // A fresh root has just been created, so a null here aborts before anything reaches the
      // file.
      RewasdJson jsonRoot = JsonGet(true);
      if (jsonRoot == null)
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json object is NULL (error, skip saving config file)");
        return false;
      }

      //Shifts
      List<reWASDConfigJSON_3_0.Shift> jsonShifts = JsonGetShiftList(ref jsonRoot, true);
      if (jsonShifts == null)
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing shifts failed");
        return false;
      }

      //Masks
      List<reWASDConfigJSON_3_0.Mask> jsonMasks = JsonGetMaskList(ref jsonRoot, true);
      if (jsonMasks == null)
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing masks failed");
        return false;
      }

      // The app version is written as the fixed string "5.4.0", built by concatenating three
      // literals.
      jsonRoot.SchemaVersion = 3.0;
      jsonRoot.AppVersion = 5 + "." +
                            4 + "." +
                            0;

      //Config settings
      RewasdJsonConfig jsonConfig = JsonGetConfig(ref jsonRoot, true);
      if (jsonConfig == null)
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json config is NULL (error, skip saving config file)");
        return false;
      }
      // The first wrapper with a non-empty AppName supplies it and later ones are ignored; the
      // interpolated string turns a null wrapper or collection into an empty string, so nulls are
      // skipped rather than throwing. The next two loops apply the same rule to Comment and
      // Author.
      foreach (MainXBBindingCollectionWrapper bindingWrapper in bindingsCollections)
      {
        if (!string.IsNullOrEmpty(($"{bindingWrapper?.MainXBBindingCollection?.AppName}")))
        {
          jsonConfig.AppName = bindingWrapper.MainXBBindingCollection.AppName;
          break;
        }
      }
      foreach (MainXBBindingCollectionWrapper bindingWrapper in bindingsCollections)
      {
        if (!string.IsNullOrEmpty(($"{bindingWrapper?.MainXBBindingCollection?.Comment}")))
        {
          jsonConfig.Comment = bindingWrapper.MainXBBindingCollection.Comment;
          break;
        }
      }
      foreach (MainXBBindingCollectionWrapper bindingWrapper in bindingsCollections)
      {
        if (!string.IsNullOrEmpty(($"{bindingWrapper?.MainXBBindingCollection?.Author}")))
        {
          jsonConfig.Author = bindingWrapper.MainXBBindingCollection.Author;
          break;
        }
      }
      // Only the first wrapper that has any process names contributes them, with empty names
      // dropped; the process-name list is requested only in that case.
      foreach (MainXBBindingCollectionWrapper bindingWrapper in bindingsCollections)
      {
        if (bindingWrapper?.MainXBBindingCollection?.ProcessNames?.Count > 0)
        {
          List<string> jsonProcessNames = JsonGetConfigProcessNames(ref jsonConfig, true);
          if (jsonProcessNames == null)
          {
            Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json process names is NULL (error, skip saving config file)");
            return false;
          }
          foreach (var processName in bindingWrapper.MainXBBindingCollection.ProcessNames)
          {
            if (!string.IsNullOrEmpty(processName))
            {
              jsonProcessNames.Add(processName);
            }
          }
          break;
        }
      }

      //Devices
      Devices jsonDevices = JsonGetDevices(ref jsonRoot, true);
      if (jsonDevices == null)
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json devices is NULL (error, skip saving config file)");
        return false;
      }

      //HardwareGroup
      List<HardwareGroup> jsonHardwareGroups = JsonGetGroupsHardwareList(ref jsonRoot, true);
      if (jsonHardwareGroups == null)
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json peripheral groups hardware is NULL (error, skip saving config file)");
        return false;
      }

      //HardwareUnknown
      List<HardwareDevice> jsonHardware = JsonGetDevicesHardwareList(ref jsonRoot, true);
      if (jsonHardware == null)
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json hardware is NULL (error, skip saving config file)");
        return false;
      }
      // Cleared so that the later lookups and pruning see only devices written during this call.
      jsonHardware.Clear();

      //ShiftModificator
      foreach (var shiftModificator in shiftModificators)
      {
        ShiftType shiftType = ShiftType.Default;
        if (shiftModificator.Value.IsToggle)
        {
          shiftType = ShiftType.Toggle;
        }

        // Shift ids are 1-based, so modificator key 0 becomes Id 1; the Set that names the
        // triggering button is filled in later, once hardware device ids exist.
        jsonShifts.Add(new reWASDConfigJSON_3_0.ShiftShift() { Id = (int)shiftModificator.Key + 1, Type = shiftType });
      }

      //Virtual device
      try
      {
        // Unlike the other steps, a failure or exception while writing virtual gamepad settings is
        // only traced and does not stop the save.
        if (!WriteVirtualDeviceSettings(ref bindingsCollections))
        {
          Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing virtual gamepad settings failed");
        }
      }
      catch (Exception eX)
      {
        Tracer.TraceException(eX);
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing virtual gamepad settings failed");
      }

      //Gamepads
      _maskItemConditionDictionary.Clear();
      _maskItemConditionCollectionDictionary.Clear();
      foreach (MainXBBindingCollectionWrapper bindingWrapper in bindingsCollections.GetGamepadCollections())
      {
        if (bindingWrapper?.MainXBBindingCollection == null) continue;
        // Gamepads take device indices 0, 1, 2 and so on; a null wrapper or collection is skipped
        // without consuming an index.
        if (!WriteGamepadBindingsToFile(deviceIndex, ref deviceItemId, bindingWrapper.MainXBBindingCollection, ref shiftModificators))
        {
          Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: write gamepad failed");
          return false;
        }
        deviceIndex++;
      }

      //Write gamepad mask devices
      byte deviceGamepadCounter = deviceIndex;
      if (!WriteMaskDevices(ref bindingsCollections, 0x00, 0x00, ControllerFamily.Gamepad, ref deviceGamepadCounter))
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: write gamepad mask devices failed");
        return false;
      }
      deviceIndex = deviceGamepadCounter;

      //Write keyboard
      foreach (MainXBBindingCollectionWrapper bindingWrapper in bindingsCollections.GetKeyboardCollections())
      {
        if (bindingWrapper?.MainXBBindingCollection == null) continue;
        // Group ids are peripheralIndex + 1, so the first keyboard group gets id 1.
        HardwareGroup jsonHardwareGroup = new HardwareGroup() { Id = peripheralIndex + 1, Name = "keyboard" };
        jsonHardwareGroups.Add(jsonHardwareGroup);
        if (!WritePeripheralBindingsToFile(peripheralIndex, deviceIndex, false, ref deviceItemId, bindingWrapper.ControllerFamily, bindingWrapper.MainXBBindingCollection, ref shiftModificators))
        {
          Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: write keyboard failed");
          return false;
        }
        peripheralIndex++;
        deviceIndex++;
      }

      //Write keyboard mask devices
      byte deviceKeyboardMaskCounter = (byte)(deviceIndex - deviceGamepadCounter);
      if (!WriteMaskDevices(ref bindingsCollections, 0x00, deviceGamepadCounter, ControllerFamily.Keyboard, ref deviceKeyboardMaskCounter))
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: write keyboard mask devices failed");
        return false;
      }
      peripheralIndex = deviceKeyboardMaskCounter;

      //Write mouse
      byte deviceMouseIndex = (byte)(deviceGamepadCounter + deviceKeyboardMaskCounter);
      deviceIndex = deviceMouseIndex;
      foreach (MainXBBindingCollectionWrapper bindingWrapper in bindingsCollections.GetMouseCollections())
      {
        if (bindingWrapper?.MainXBBindingCollection == null) continue;
        HardwareGroup jsonHardwareGroup = new HardwareGroup() { Id = peripheralIndex + 1, Name = "mouse" };
        jsonHardwareGroups.Add(jsonHardwareGroup);
        if (!WritePeripheralBindingsToFile(peripheralIndex, deviceIndex, true, ref deviceItemId, bindingWrapper.ControllerFamily, bindingWrapper.MainXBBindingCollection, ref shiftModificators))
        {
          Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: write mouse failed");
          return false;
        }
        peripheralIndex++;
        deviceIndex++;
      }

      //Write mouse mask devices
      byte deviceMouseMaskCounter = (byte)(deviceIndex - deviceMouseIndex);
      byte deviceMouseMaskIndex = deviceKeyboardMaskCounter;
      if (!WriteMaskDevices(ref bindingsCollections, deviceMouseMaskIndex, deviceMouseIndex, ControllerFamily.Mouse, ref deviceMouseMaskCounter))
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: write mouse mask devices failed");
        return false;
      }

      //Write masks
      if (!WriteMasks(ref jsonMasks, ref bindingsCollections, ref deviceItemId, deviceGamepadCounter, deviceMouseIndex))
      {
        Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: write masks failed");
        return false;
      }

      //Write masks binding
      WriteMasksBinding(ref bindingsCollections, ref shiftModificators);

      //Write hardware
      if (jsonHardware.Count > 0)
      {
        long gamepadDeviceId = 0;
        long keyboardDeviceId = 0;
        long keyboardMultimediaDeviceId = 0;
        long mouseDeviceId = 0;
        if (jsonHardware.Exists(x => x.Name.ToString() == "gamepad" && x.Id > 0))
        {
          gamepadDeviceId = jsonHardware.Find(x => x.Name.ToString() == "gamepad" && x.Id > 0).Id;
        }
        if (jsonHardware.Exists(x => x.Name.ToString() == "keyboard" && x.Type == HardwareDeviceType.Standard && x.Id > 0))
        {
          keyboardDeviceId = jsonHardware.Find(x => x.Name.ToString() == "keyboard" && x.Type == HardwareDeviceType.Standard && x.Id > 0).Id;
        }
        if (jsonHardware.Exists(x => x.Name.ToString() == "keyboard" && x.Type == HardwareDeviceType.Multimedia && x.Id > 0))
        {
          keyboardMultimediaDeviceId = jsonHardware.Find(x => x.Name.ToString() == "keyboard" && x.Type == HardwareDeviceType.Multimedia && x.Id > 0).Id;
        }
        if (jsonHardware.Exists(x => x.Name.ToString() == "mouse" && x.Id > 0))
        {
          mouseDeviceId = jsonHardware.Find(x => x.Name.ToString() == "mouse" && x.Id > 0).Id;
        }

        // Records the modificators already handled, so a later shift using the same gamepad button
        // or scan code is skipped and gets no Set; a skipped shift is not recorded itself.
        List<ShiftModificator> shiftModificatorTemps = new List<ShiftModificator>();
        foreach (var shiftModificator in shiftModificators)
        {
          // jsonShifts is indexed by the modificator key, which matches only because the shifts
          // were appended in dictionary order above; keys beyond the list are skipped.
          if ((int)shiftModificator.Key >= jsonShifts.Count) continue;
          // Gamepad buttons go to the gamepad device, except modificators flagged as mouse
          // buttons.
          if (shiftModificator.Value.IsGamepad && !shiftModificator.Value.IsMouseButton && gamepadDeviceId > 0)
          {
            if (shiftModificatorTemps.Exists(x => x.IsGamepad && x.GamepadButton == shiftModificator.Value.GamepadButton))
            {
              continue;
            }
            reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set() { DeviceId = gamepadDeviceId, ButtonId = shiftModificator.Value.GetButtonId() };
            string shiftDescription = XBUtils.GetGamepadButtonDescription(shiftModificator.Value.GamepadButton);
            if (!string.IsNullOrEmpty(shiftDescription))
            {
              shiftSet.Description = shiftDescription;
            }
            jsonShifts[(int)shiftModificator.Key].ShiftShift.Set = new List<reWASDConfigJSON_3_0.Set>() { shiftSet };

            if (shiftModificator.Value.IsToggle)
            {
              jsonShifts[(int)shiftModificator.Key].ShiftShift.Type = ShiftType.Toggle;
            }
          }
          // A scan-code modificator is routed by category to the standard keyboard, multimedia
          // keyboard or mouse device; if more than one branch matched, the later one would
          // overwrite Set.
          if (shiftModificator.Value.IsKeyScanCode)
          {
            if (shiftModificatorTemps.Exists(x => x.IsKeyScanCode && x.KeyScanCode == shiftModificator.Value.KeyScanCode))
            {
              continue;
            }
            if (shiftModificator.Value.KeyScanCode.IsCategoryKeyboardStandartOrSystem && keyboardDeviceId > 0)
            {
              reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set() { DeviceId = keyboardDeviceId, ButtonId = shiftModificator.Value.GetButtonId() };
              string shiftDescription = shiftModificator.Value.KeyScanCode.Description;
              if (!string.IsNullOrEmpty(shiftDescription))
              {
                shiftSet.Description = shiftDescription;
              }
              jsonShifts[(int)shiftModificator.Key].ShiftShift.Set = new List<reWASDConfigJSON_3_0.Set>() { shiftSet };

              if (shiftModificator.Value.IsToggle)
              {
                jsonShifts[(int)shiftModificator.Key].ShiftShift.Type = ShiftType.Toggle;
              }
            }
            if (shiftModificator.Value.KeyScanCode.IsCategoryKeyboardConsumer && keyboardMultimediaDeviceId > 0)
            {
              reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set() { DeviceId = keyboardMultimediaDeviceId, ButtonId = shiftModificator.Value.GetButtonId() };
              string shiftDescription = shiftModificator.Value.KeyScanCode.Description;
              if (!string.IsNullOrEmpty(shiftDescription))
              {
                shiftSet.Description = shiftDescription;
              }
              jsonShifts[(int)shiftModificator.Key].ShiftShift.Set = new List<reWASDConfigJSON_3_0.Set>() { shiftSet };

              if (shiftModificator.Value.IsToggle)
              {
                jsonShifts[(int)shiftModificator.Key].ShiftShift.Type = ShiftType.Toggle;
              }
            }
            if (shiftModificator.Value.KeyScanCode.IsCategoryMouseDigital && mouseDeviceId > 0)
            {
              long mouseButtonId = shiftModificator.Value.GetButtonId();
              // Mouse button ids are rebased so that 248 becomes 1 and 249 becomes 2.
              mouseButtonId = (int)(mouseButtonId - 248 + 1);
              reWASDConfigJSON_3_0.Set shiftSet = new reWASDConfigJSON_3_0.Set() { DeviceId = mouseDeviceId, ButtonId = mouseButtonId };
              string shiftDescription = shiftModificator.Value.KeyScanCode.Description;
              if (!string.IsNullOrEmpty(shiftDescription))
              {
                shiftSet.Description = shiftDescription;
              }
              jsonShifts[(int)shiftModificator.Key].ShiftShift.Set = new List<reWASDConfigJSON_3_0.Set>() { shiftSet };

              if (shiftModificator.Value.IsToggle)
              {
                jsonShifts[(int)shiftModificator.Key].ShiftShift.Type = ShiftType.Toggle;
              }
            }
          }
          shiftModificatorTemps.Add(shiftModificator.Value);
        }
        shiftModificatorTemps.Clear();
      }

      // At this point deviceIndex is the first mouse index plus the number of mice written, so the
      // scan below covers those device indices.
      byte deviceCounter = deviceIndex;
      // A shift is kept if it has unheritable masks, is used as a mapping condition, appears as a
      // shift entry on any hardware device, or was linked to a triggering button; otherwise it is
      // removed.
      for (int shiftIndex = 0; shiftIndex < 4; shiftIndex++)
      {
        if (jsonShifts.Exists(x => x.ShiftShift.Id == shiftIndex + 1))
        {
          reWASDConfigJSON_3_0.Shift jsonShift = jsonShifts.Find(x => x.ShiftShift.Id == shiftIndex + 1);

          if (jsonShift.ShiftShift?.UnheritableMasks?.Count > 0) continue;

          bool removeShift = false;

          // Fetched without the create flag, so a tree without mappings yields null and is not
          // given an empty list.
          List<Mapping> jsonMappings = JsonGetMappingList(ref jsonRoot);
          if (jsonMappings != null)
          {
            if (jsonMappings.Exists(x => x.Condition.ShiftId == shiftIndex + 1))
            {
              removeShift = true;
            }
          }

          for (int deviceIndex2 = 0; deviceIndex2 < deviceCounter; deviceIndex2++)
          {
            HardwareDevice jsonHardwareGamepad = JsonGetDeviceHardware((byte)deviceIndex2, ref jsonHardware);
            if (jsonHardwareGamepad != null)
            {
              HardwareDeviceShift jsonHardwareShift = JsonGetDeviceHardwareShift(ref jsonHardwareGamepad, shiftIndex + 1, false);
              if (jsonHardwareShift != null)
              {
                removeShift = true;
              }
            }
          }

          if (!removeShift)
          {
            if (jsonShift.ShiftShift?.Set == null)
            {
              jsonShifts.Remove(jsonShift);
            }
          }
        }
      }

      // Empty shift, mask, mapping and user-command collections are replaced with null.
      if (jsonShifts.Count == 0)
      {
        jsonRoot.Shifts = null;
      }

      if (jsonRoot.Masks?.Count == 0)
      {
        jsonRoot.Masks = null;
      }

      if (jsonRoot.Mappings?.Count == 0)
      {
        jsonRoot.Mappings = null;
      }

      if (jsonRoot.UserCommands?.Count == 0)
      {
        jsonRoot.UserCommands = null;
      }

      // Group ids are collected first and removed afterwards, because removing them inside the
      // foreach would break the enumeration; a group is dropped when no hardware entry references
      // its id, and all groups are dropped when there is no hardware.
      if (jsonHardwareGroups.Count > 0)
      {
        List<long> removeHardwareGroupItems = new List<long>();
        foreach (var jsonHardwareGroup in jsonHardwareGroups)
        {
          long groupItemId = jsonHardwareGroup.Id;
          if (jsonHardware.Count > 0)
          {
            if (!jsonHardware.Exists(x => x.GroupId == groupItemId))
            {
              removeHardwareGroupItems.Add(groupItemId);
            }
          }
          else
          {
            removeHardwareGroupItems.Add(groupItemId);
          }
        }
        if (removeHardwareGroupItems.Count > 0)
        {
          foreach (var removeGroupItem in removeHardwareGroupItems)
          {
            if (jsonHardwareGroups.Exists(x => x.Id == removeGroupItem))
            {
              jsonHardwareGroups.Remove(jsonHardwareGroups.Find(x => x.Id == removeGroupItem));
            }
          }
        }
      }

      // Once every group is gone, the whole groups node is cleared.
      if (jsonHardwareGroups.Count == 0)
      {
        jsonDevices.Groups = null;
      }

      // Iterates over a copy so entries can be removed. A gamepad entry survives if a mask or
      // shift set references its id, if it has default, keyboard or mouse content, or if
      // ConvertToVirtual is true.
      foreach (HardwareDevice jsonHardwareGamepad in new List<HardwareDevice>(jsonHardware).Where(x => x.Name.ToString() == "gamepad"))
      {
        if (jsonMasks != null && jsonMasks.Any(ml => ml.MaskMask.Set != null && ml.MaskMask.Set.Exists(mms => mms.DeviceId == jsonHardwareGamepad.Id))) continue;
        if (jsonRoot.Shifts != null && jsonRoot.Shifts.Any(sh => sh.ShiftShift.Set != null && sh.ShiftShift.Set.Exists(sss => sss.DeviceId == jsonHardwareGamepad.Id))) continue;

        if (jsonHardwareGamepad.Default == null && jsonHardwareGamepad.Keyboard == null && jsonHardwareGamepad.Mouse == null)
        {
          if (jsonHardwareGamepad.ConvertToVirtual == null || jsonHardwareGamepad.ConvertToVirtual == false)
          {
            jsonHardware.Remove(jsonHardwareGamepad);
          }
        }
      }

      //Serializer for JSON_3.0
      string jsonString = Serialize.ToJson(jsonRoot);

      // Only the save can fill exception; it is both traced here and returned to the caller.
      if (SaveToFile(fileName, jsonString, out exception))
      {
        return true;
      }
      if (exception != null)
      {
        Tracer.TraceException(exception);
      }
      return false;
    }

    /// <summary>
    /// Lets any I/O exception propagate. The finally block disposes the writer even if WriteLine
    /// throws, and the access change runs only after a successful write and close.
    /// </summary>
    private void SaveToFile(string fileName, string jsonString)
    {
      StreamWriter streamWriter = null;
      try
      {
        FileInfo jsonFile = new FileInfo(fileName);
        streamWriter = jsonFile.CreateText();
        streamWriter.WriteLine(jsonString);
        streamWriter.Close();
        App.XBServiceCommunicator.SetFileUsersFullAccess(fileName);
      }
      finally
      {
        streamWriter?.Dispose();
      }
    }

    /// <summary>
    /// Turns any exception from the throwing overload into a false result plus the caught
    /// exception.
    /// </summary>
    private bool SaveToFile(string fileName, string jsonString, out Exception exception)
    {
      exception = null;
      try
      {
        SaveToFile(fileName, jsonString);
        return true;
      }
      catch (Exception eX)
      {
        exception = eX;
      }
      return false;
    }

    /// <summary>
    /// A negative percentage is turned into its magnitude on the reversed stick axis. Value is
    /// 0x7FFF scaled in integer arithmetic, so 50 gives 32767 * 50 / 100 = 16383 and -25 gives 8191
    /// on the opposite axis.
    /// </summary>
    private RewasdJso CreateVirtualStickCompensation(int gamepadIndex, GamepadButton button, int percentage)
    {
      RewasdJso preset = new RewasdJso();
      if (preset.Gamepad == null)
      {
        preset.Gamepad = new reWASDConfigJSON_3_0.Gamepad();
      }

      if (percentage < 0)
      {
        percentage = Math.Abs(percentage);
        button = GamepadButtonExtensions.RevertStickAxis(button);
      }

      // The gamepad id is 1-based, so gamepadIndex 0 is written as 1.
      preset.Gamepad.Id = gamepadIndex + 1;
      preset.Gamepad.ButtonId = (int)button;
      preset.Gamepad.Value = 0x7FFF * percentage / 100;
      preset.Gamepad.Absolute = false;
      preset.Gamepad.Compensation = true;
      string buttonDescription = XBUtils.GetGamepadButtonDescription(button);
      // The description is set only when the lookup returns something other than an empty string.
      if (buttonDescription != "")
      {
        preset.Gamepad.Description = buttonDescription;
      }
      return preset;
    }
  }
}
