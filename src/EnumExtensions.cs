/*
 * Parses a string into enum TEnum only when it names a defined member; otherwise it outputs
 * default(TEnum) and returns false.
 */
using System;

public static class EnumExtensions {
  public static bool TryParse<TEnum>(string lValue, out TEnum lResult)
    where TEnum : struct, IConvertible
  {
    if(lValue != null && Enum.IsDefined(typeof(TEnum), lValue))
    {
      lResult = (TEnum) Enum.Parse(typeof(TEnum), lValue);
      return true;
    }

    lResult = default(TEnum);
    return false;
  }
}
