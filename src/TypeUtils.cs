/*
 * Reflection helpers for Type objects. They test for closed Nullable types, strip element layers,
 * and convert type modifiers between a Type, a text suffix form and a Stack of Coordinates. In
 * that stack, X is the kind (0 pointer, 1 by-ref, 2 array) and Y is the array rank. Both
 * GetTypeModifiers and ParseTypeModifiers push the outermost modifier first, leaving the innermost
 * on top. ApplyTypeModifiers pops in that order, rebuilding from the base type outward.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal static class TypeUtils
{
  public static readonly Type ObjectType = typeof (object);
  public static readonly Type ValueTypeType = typeof (System.ValueType);
  public static readonly Type EnumType = typeof (Enum);
  public static readonly Type NullableType = typeof (Nullable<>);
  public static readonly Type VoidType = typeof (void);
  public static readonly Assembly CurrentAssembly = typeof (TypeUtils).Assembly;

  public static bool IsNullableType(Type type)
  {
    if (!type.IsGenericType)
      return false;
    // The open definition Nullable<> itself returns false; only a closed type such as int? returns
    // true.
    return !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == TypeUtils.NullableType;
  }

  public static Type GetRootElementType(Type type)
  {
    // Strips every layer: int*[] becomes int.
    while (type.HasElementType)
      type = type.GetElementType();
    return type;
  }

  public static Type GetElementTypeIfNotArray(Type type)
  {
    // Strips a single pointer or by-ref layer; array types come back unchanged.
    if (type.HasElementType && !type.IsArray)
      type = type.GetElementType();
    return type;
  }

  public static Stack<Coordinates> GetTypeModifiers(Type type)
  {
    Stack<Coordinates> typeHelperTypeSpecStack = new Stack<Coordinates>();
    Type type1 = type;
    // For int*[], the array is pushed first, then the pointer, and the loop stops at int. Popping
    // pointer then array in ApplyTypeModifiers rebuilds int*[].
    while (true)
    {
      if (type1.IsArray)
        typeHelperTypeSpecStack.Push(new Coordinates()
        {
          X = 2,
          Y = type1.GetArrayRank()
        });
      else if (type1.IsByRef)
      {
        typeHelperTypeSpecStack.Push(new Coordinates()
        {
          X = 1
        });
      }
      else
      {
        if (!type1.IsPointer)
          break;
        typeHelperTypeSpecStack.Push(new Coordinates()
        {
          X = 0
        });
      }
      type1 = type1.GetElementType();
    }
    return typeHelperTypeSpecStack;
  }

  /// <summary>
  /// Reads suffixes from the end of the string. For "Foo[,] *", the pointer is pushed first, then
  /// the rank-2 array, leaving s as "Foo".
  /// </summary>
  public static Stack<Coordinates> ParseTypeModifiers(string typeQualifier)
  {
    string s = typeQualifier;
    int index;
    Stack<Coordinates> typeHelperTypeSpecStack = new Stack<Coordinates>();
    while (true)
    {
      if (s.EndsWith(" &", System.StringComparison.Ordinal))
      {
        typeHelperTypeSpecStack.Push(new Coordinates()
        {
          X = 1
        });
        // Drops the symbol with the space before it, so the next suffix check sees the name's end.
        s = s.Substring(0, s.Length - 2);
      }
      else if (s.EndsWith(" *", System.StringComparison.Ordinal))
      {
        typeHelperTypeSpecStack.Push(new Coordinates()
        {
          X = 0
        });
        s = s.Substring(0, s.Length - 2);
      }
      else if (s.EndsWith(" [*]", System.StringComparison.Ordinal))
      {
        typeHelperTypeSpecStack.Push(new Coordinates()
        {
          X = 2,
          Y = 1
        });
        // Removes " [*]" whole, like the suffixes above.
        s = s.Substring(0, s.Length - 4);
      }
      else
      {
        if (!s.EndsWith("]", System.StringComparison.Ordinal))
          break;
        int rank = 1;
        int length = -1;
        // Scans backward from just before the closing bracket. Each comma adds a rank and "[" ends
        // the scan; any other character, as in "int[3]", throws.
        for (index = s.Length - 2; index >= 0; --index)
        {
          switch (s[index])
          {
            case ',':
              ++rank;
              break;
            case '[':
              length = index;
              index = -1;
              break;
            default:
              throw new System.InvalidOperationException("Array type reference syntax error");
          }
        }
        // A "]" with no matching "[" is also rejected.
        if (length < 0)
          throw new System.InvalidOperationException("Array type reference syntax error");
        s = s.Substring(0, length);
        typeHelperTypeSpecStack.Push(new Coordinates()
        {
          X = 2,
          Y = rank
        });
      }
    }
    return typeHelperTypeSpecStack;
  }

  public static Type ApplyTypeModifiers(
    Type type,
    System.Collections.Generic.Stack<Coordinates> spec)
  {
    Type type1 = type;
    while (spec.Count > 0)
    {
      Coordinates typeHelperTypeSpec = spec.Pop();
      switch (typeHelperTypeSpec.X)
      {
        case 0:
          type1 = type1.MakePointerType();
          break;
        case 1:
          type1 = type1.MakeByRefType();
          break;
        case 2:
          // Rank 1 becomes MakeArrayType(), a zero-based vector; any other rank uses
          // MakeArrayType(rank).
          type1 = typeHelperTypeSpec.Y != 1 ? type1.MakeArrayType(typeHelperTypeSpec.Y) : type1.MakeArrayType();
          break;
      }
    }
    return type1;
  }

  /// <summary>
  /// The exact-type map is checked first, so string and object get their mapped codes before the
  /// reference-type fallback. After that the checks run in order: arrays, reference types, enums,
  /// Nullable, and then all other value types.
  /// </summary>
  public static int GetSerializedTypeCode(Type type)
  {
    int typeCode;
    if (TypeUtils.TypeCodeMap.Codes.TryGetValue(type, out typeCode))
      return typeCode;
    if (type.IsArray)
      return 9;
    if (!type.IsValueType)
      return 4;
    if (type.IsSubclassOf(TypeUtils.EnumType))
      return 19;
    return TypeUtils.IsNullableType(type) ? 5 : 25;
  }

  private static class TypeCodeMap
  {
    /// <summary>
    /// Lookup uses the exact Type, so subclasses and enums are not matched through their base
    /// types.
    /// </summary>
    public static readonly Dictionary<Type, int> Codes = new Dictionary<Type, int>()
    {
      {
        typeof (object),
        7
      },
      {
        typeof (byte),
        12
      },
      {
        typeof (sbyte),
        17
      },
      {
        typeof (short),
        26
      },
      {
        typeof (int),
        1
      },
      {
        typeof (long),
        13
      },
      {
        typeof (ushort),
        16
      },
      {
        typeof (uint),
        3
      },
      {
        typeof (ulong),
        14
      },
      {
        typeof (nint),
        0
      },
      {
        typeof (nuint),
        20
      },
      {
        typeof (float),
        22
      },
      {
        typeof (double),
        8
      },
      {
        typeof (bool),
        15
      },
      {
        typeof (char),
        6
      },
      {
        typeof (string),
        10
      }
    };
  }
}
