/*
 * Inspector attribute that stores the enum Type passed to its constructor.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute {
  public System.Type propType;
  public EnumFlagsAttribute(System.Type aType) {
    propType = aType;
  }
}
