namespace XBEliteWPF.Enums
{
/// <summary>
/// Fixed numbers of the binding model. A mask with more keys than COMPLEX_MASK_VALID_SUBKEYS_NUMBER
/// is a complex mask: one key alone is a plain binding.
/// </summary>
public enum DefinedValues
{
  COMPLEX_MASK_VALID_SUBKEYS_NUMBER = 1,
}
}
