/*
 * Models values on an evaluation stack as small wrapper classes that can be read as any primitive
 * numeric type. Narrow and unsigned wrappers derive from StackValue and widen through Normalize:
 * bool, char, byte, sbyte and uint become an Int32Value, and ulong becomes a LongValue. Accessor
 * subclasses are already in stack form and return themselves. StackValue supplies default
 * conversions that funnel into ToInt32 or ToInt64, so a subclass overrides only the readings its
 * type changes. ConvertTo turns a value back into a boxed object of a requested type, and
 * PointerValue keeps a boxed pointer beside an inner integer holding its address for arithmetic
 * and comparison.
 */
using System;
using System.Reflection;

public partial class Accessors
{
	private sealed class BoolValue : StackValue
	{
		public override int ToInt32()
		{
			if (this.flag)
			{
				return 1;
			}
			return 0;
		}

		public override Accessor Normalize()
		{
			return new Int32Value(this.ToInt32());
		}

		public override StackValue Clone()
		{
			return new BoolValue(this.flag);
		}

		public override void SetValue(object value)
		{
			this.flag = Convert.ToBoolean(value);
		}

		public override object GetValue()
		{
			return this.flag;
		}

		public BoolValue(bool value)
		{
			this.flag = value;
		}

		private bool flag;
	}

	private sealed class CharValue : StackValue
	{
		public override sbyte ToSByte()
		{
			return (sbyte)this.character;
		}

		public override short ToInt16()
		{
			return (short)this.character;
		}

		public override Type GetValueType()
		{
			return typeof(char);
		}

		public override int ToInt32()
		{
			return this.character;
		}

		public override byte ToByte()
		{
			return (byte)this.character;
		}

		public override ushort ToUInt16()
		{
			return this.character;
		}

		public override Accessor Normalize()
		{
			return new Int32Value(this.ToInt32());
		}

		public override uint ToUInt32()
		{
			return this.character;
		}

		public override void SetValue(object value)
		{
			this.character = Convert.ToChar(value);
		}

		public override StackValue Clone()
		{
			return new CharValue(this.character);
		}

		public override object GetValue()
		{
			return this.character;
		}

		public CharValue(char value)
		{
			this.character = value;
		}

		private char character;
	}

	/// <summary>
	/// Holds a byte; widening readings zero-extend it, so 200 reads as 200 from ToInt16 and
	/// ToInt32, while ToSByte reinterprets the same bits as -56.
	/// </summary>
	private sealed class ByteValue : StackValue
	{
		public override void SetValue(object value)
		{
			this.byteValue = Convert.ToByte(value);
		}

		public override Accessor Normalize()
		{
			return new Int32Value(this.ToInt32());
		}

		public override uint ToUInt32()
		{
			return this.byteValue;
		}

		public override short ToInt16()
		{
			return this.byteValue;
		}

		public override ushort ToUInt16()
		{
			return this.byteValue;
		}

		public override object GetValue()
		{
			return this.byteValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)this.byteValue;
		}

		public override byte ToByte()
		{
			return this.byteValue;
		}

		public override int ToInt32()
		{
			return this.byteValue;
		}

		public override StackValue Clone()
		{
			return new ByteValue(this.byteValue);
		}

		public override Type GetValueType()
		{
			return typeof(byte);
		}

		public ByteValue(byte value)
		{
			this.byteValue = value;
		}

		private byte byteValue;
	}

	/// <summary>
	/// Holds an sbyte; signed readings keep the sign, and unsigned readings sign-extend before
	/// reinterpreting, so -1 gives 255 from ToByte, 65535 from ToUInt16 and 4294967295 from
	/// ToUInt32. The inherited ToUInt64 goes through ToUInt32, so it also gives 4294967295.
	/// </summary>
	private sealed class SByteValue : StackValue
	{
		public override Type GetValueType()
		{
			return typeof(sbyte);
		}

		public override byte ToByte()
		{
			return (byte)this.sbyteValue;
		}

		public override uint ToUInt32()
		{
			return (uint)this.sbyteValue;
		}

		public override void SetValue(object value)
		{
			this.sbyteValue = Convert.ToSByte(value);
		}

		public override StackValue Clone()
		{
			return new SByteValue(this.sbyteValue);
		}

		public override int ToInt32()
		{
			return this.sbyteValue;
		}

		public override sbyte ToSByte()
		{
			return this.sbyteValue;
		}

		public override ushort ToUInt16()
		{
			return (ushort)this.sbyteValue;
		}

		public override object GetValue()
		{
			return this.sbyteValue;
		}

		public override Accessor Normalize()
		{
			return new Int32Value(this.ToInt32());
		}

		public override short ToInt16()
		{
			return this.sbyteValue;
		}

		public SByteValue(sbyte value)
		{
			this.sbyteValue = value;
		}

		private sbyte sbyteValue;
	}

	private sealed partial class UIntValue : StackValue
	{
		/// <summary>
		/// Reinterprets the bits as int32, so 4294967295 normalizes to -1; ToInt64 still reads it
		/// as unsigned, but the normalized form does not.
		/// </summary>
		public override Accessor Normalize()
		{
			return new Int32Value(this.ToInt32());
		}

		public override void SetValue(object value)
		{
			this.uintValue = Convert.ToUInt32(value);
		}

		public override uint ToUInt32()
		{
			return this.uintValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)this.uintValue;
		}

		public override byte ToByte()
		{
			return (byte)this.uintValue;
		}

		public override object GetValue()
		{
			return this.uintValue;
		}

		public override int ToInt32()
		{
			return (int)this.uintValue;
		}

		public override StackValue Clone()
		{
			return new UIntValue(this.uintValue);
		}

		public override short ToInt16()
		{
			return (short)this.uintValue;
		}

		public override ushort ToUInt16()
		{
			return (ushort)this.uintValue;
		}

		public override long ToInt64()
		{
			return this.uintValue;
		}

		public UIntValue(uint value)
		{
			this.uintValue = value;
		}

		private uint uintValue;
	}

	private sealed partial class ULongValue : StackValue
	{
		public override ulong ToUInt64()
		{
			return this.ulongValue;
		}

		public override long ToInt64()
		{
			return (long)this.ulongValue;
		}

		public override byte ToByte()
		{
			return (byte)this.ulongValue;
		}

		public override ushort ToUInt16()
		{
			return (ushort)this.ulongValue;
		}

		public override object GetValue()
		{
			return this.ulongValue;
		}

		public override StackValue Clone()
		{
			return new ULongValue(this.ulongValue);
		}

		public override void SetValue(object value)
		{
			this.ulongValue = Convert.ToUInt64(value);
		}

		public override Type GetValueType()
		{
			return typeof(ulong);
		}

		public override uint ToUInt32()
		{
			return (uint)this.ulongValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)this.ulongValue;
		}

		public override short ToInt16()
		{
			return (short)this.ulongValue;
		}

		public override int ToInt32()
		{
			return (int)this.ulongValue;
		}

		/// <summary>
		/// Reinterprets as long, so values above long.MaxValue become negative;
		/// LongValue.ToUnsignedValue turns the result back into the same ulong.
		/// </summary>
		public override Accessor Normalize()
		{
			return new LongValue(this.ToInt64());
		}

		/// <summary>
		/// Converts from ulong directly, because the inherited path through ToInt64 would turn
		/// values above long.MaxValue negative.
		/// </summary>
		public override double ToDouble()
		{
			return this.ulongValue;
		}

		public ULongValue(ulong value)
		{
			this.ulongValue = value;
		}

		private ulong ulongValue;
	}

	/// <summary>
	/// Holds any reference and has no numeric reading, so ToInt32 and the conversions built on it
	/// throw InvalidCastException. It tests true whenever the reference is non-null, and its type
	/// code is always Object, even when it holds a boxed number.
	/// </summary>
	private sealed class ObjectValue : Accessor
	{
		public override bool ToBoolean()
		{
			return this.objectValue != null;
		}

		public override TypeCode GetTypeCode()
		{
			return TypeCode.Object;
		}

		/// <summary>
		/// Compares with the object == operator, which tests references, so two nulls are equal but
		/// two separate boxes of the same number are not. Equal gives 64; otherwise the result is 8
		/// when right is non-null and 1 when only left is non-null, with no ordering of contents.
		/// </summary>
		public static StackValue CompareValues(StackValue left, StackValue right)
		{
			object leftValue = left.GetValue();
			object rightValue = right.GetValue();
			int result;
			if (leftValue == rightValue)
			{
				result = 64;
			}
			else if (rightValue != null)
			{
				result = 8;
			}
			else
			{
				result = 1;
			}
			return new Int32Value(result);
		}

		public override StackValue Clone()
		{
			return new ObjectValue(this.objectValue);
		}

		public override void SetValue(object value)
		{
			this.objectValue = value;
		}

		public override object GetValue()
		{
			return this.objectValue;
		}

		public ObjectValue(object value)
		{
			this.objectValue = value;
		}

		private object objectValue;
	}

	private sealed partial class PointerValue : Accessor
	{
		public override double ToDouble()
		{
			return this.inner.ToDouble();
		}

		public override UIntPtr ToUIntPtr()
		{
			return this.inner.ToUIntPtr();
		}

		public override long ToInt64()
		{
			return this.inner.ToInt64();
		}

		/// <summary>
		/// Unboxes a System.Reflection.Pointer into its address, treating null as address zero. The
		/// address goes into an Int32Value on a 4-byte process and a LongValue otherwise, which
		/// fixes the width that every delegated conversion sees.
		/// </summary>
		private unsafe static StackValue FromObject(object value)
		{
			IntPtr pointer = value != null ? new IntPtr(Pointer.Unbox(value)) : IntPtr.Zero;
			if (IntPtr.Size == 4)
			{
				return new Int32Value(pointer.ToInt32());
			}
			return new LongValue(pointer.ToInt64());
		}

		public override ushort ToUInt16()
		{
			return this.inner.ToUInt16();
		}

		/// <summary>
		/// Delegates to inner, so the flag reaches the ToUnsignedValue of Int32Value or LongValue,
		/// and a type not handled in the switch comes back as the boxed address integer rather than
		/// the Pointer.
		/// </summary>
		public override object ConvertTo(Type type, bool flag)
		{
			return this.inner.ConvertTo(type, flag);
		}

		public override byte ToByte()
		{
			return this.inner.ToByte();
		}

		public override IntPtr ToNativeInt()
		{
			return this.inner.ToNativeInt();
		}

		public override Type GetValueType()
		{
			return this.valueType;
		}

		public override ulong ToUInt64()
		{
			return this.inner.ToUInt64();
		}

		/// <summary>
		/// Subtracts right from left at the width chosen by GetTypeCode, reading both operands as
		/// unsigned or signed, and wraps the result as a pointer of the pointer operand's type.
		/// Example on a 4-byte process, unsigned and unchecked: 0x10 minus 0x20 wraps to
		/// 0xFFFFFFF0, which is stored as int -16. With checkOverflow set, the same unsigned
		/// subtraction throws OverflowException.
		/// </summary>
		public unsafe static StackValue Difference(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
		{
			// At least one operand must be a PointerValue, otherwise the cast of right throws
			// InvalidCastException.
			PointerValue pointerValue = left is PointerValue ? (PointerValue)left : (PointerValue)right;
			IntPtr result;
			if (pointerValue.GetTypeCode() == TypeCode.UInt32)
			{
				int difference;
				if (isUnsigned)
				{
					uint leftValue = left.ToUInt32();
					uint rightValue = right.ToUInt32();
					difference = checkOverflow ? (int)checked(leftValue - rightValue) : (int)(leftValue - rightValue);
				}
				else
				{
					int leftValue = left.ToInt32();
					int rightValue = right.ToInt32();
					difference = checkOverflow ? checked(leftValue - rightValue) : leftValue - rightValue;
				}
				result = new IntPtr(difference);
			}
			else
			{
				long difference;
				if (isUnsigned)
				{
					ulong leftValue = left.ToUInt64();
					ulong rightValue = right.ToUInt64();
					difference = (long)(checkOverflow ? checked(leftValue - rightValue) : leftValue - rightValue);
				}
				else
				{
					long leftValue = left.ToInt64();
					long rightValue = right.ToInt64();
					difference = checkOverflow ? checked(leftValue - rightValue) : leftValue - rightValue;
				}
				result = new IntPtr(difference);
			}
			// The pointer type comes from the operand that is a PointerValue; the new value
			// recomputes its inner integer from this box.
			object boxedPointer = Pointer.Box(result.ToPointer(), pointerValue.GetValueType());
			return new PointerValue(boxedPointer, pointerValue.GetValueType());
		}

		/// <summary>
		/// Tests the address, so a zero pointer counts as false.
		/// </summary>
		public override bool ToBoolean()
		{
			return this.inner.ToBoolean();
		}

		public override int ToInt32()
		{
			return this.inner.ToInt32();
		}

		/// <summary>
		/// Reports UInt32 or UInt64 by process word size, whatever pointer type is stored;
		/// Difference and CompareOrder use this to choose 32-bit or 64-bit arithmetic.
		/// </summary>
		public override TypeCode GetTypeCode()
		{
			if (IntPtr.Size != 4)
			{
				return TypeCode.UInt64;
			}
			return TypeCode.UInt32;
		}

		/// <summary>
		/// Gives 64 when the operands are equal, 8 when left is below right and 1 when it is above,
		/// compared at the pointer width. Signedness matters: on 32-bit operands 0xFFFFFFFF and 1,
		/// the unsigned reading gives 1, but the signed reading sees -1 and 1 and gives 8.
		/// </summary>
		public static StackValue CompareOrder(StackValue left, StackValue right, bool isUnsigned)
		{
			PointerValue pointerValue = left is PointerValue ? (PointerValue)left : (PointerValue)right;
			int result;
			if (pointerValue.GetTypeCode() == TypeCode.UInt32)
			{
				if (isUnsigned)
				{
					uint leftValue = left.ToUInt32();
					uint rightValue = right.ToUInt32();
					result = leftValue == rightValue ? 64 : (leftValue <= rightValue ? 8 : 1);
				}
				else
				{
					int leftValue = left.ToInt32();
					int rightValue = right.ToInt32();
					result = leftValue == rightValue ? 64 : (leftValue <= rightValue ? 8 : 1);
				}
			}
			else if (isUnsigned)
			{
				ulong leftValue = left.ToUInt64();
				ulong rightValue = right.ToUInt64();
				result = leftValue == rightValue ? 64 : (leftValue <= rightValue ? 8 : 1);
			}
			else
			{
				long leftValue = left.ToInt64();
				long rightValue = right.ToInt64();
				result = leftValue == rightValue ? 64 : (leftValue <= rightValue ? 8 : 1);
			}
			return new Int32Value(result);
		}

		public override sbyte ToSByte()
		{
			return this.inner.ToSByte();
		}

		/// <summary>
		/// Builds from the same box, so the copy derives a fresh inner integer rather than sharing
		/// this one's.
		/// </summary>
		public override StackValue Clone()
		{
			return new PointerValue(this.boxed, this.valueType);
		}

		public override float ToSingle()
		{
			return this.inner.ToSingle();
		}

		public override object GetValue()
		{
			return this.boxed;
		}

		public override void SetValue(object value)
		{
			// The boxed value and inner must be set together. Every numeric conversion reads
			// inner, while GetValue reads boxed.
			this.boxed = value;
			this.inner = FromObject(value);
		}

		/// <summary>
		/// valueType is stored apart from the box, so GetValueType still returns it when the box is
		/// null and the address reads as zero.
		/// </summary>
		public PointerValue(object boxedPointer, Type pointerType)
		{
			this.valueType = pointerType;
			this.SetValue(boxedPointer);
		}

		private Type valueType;

		private StackValue inner;

		private object boxed;
	}

	/// <summary>
	/// Base of every value on the stack. What a class does not override reads the value the
	/// way IL reads an int32 or int64 on the stack.
	/// </summary>
	private abstract class StackValue
	{
		public abstract object GetValue();

		public abstract void SetValue(object value);

		public abstract StackValue Clone();

		public abstract Accessor Normalize();

		/// <summary>
		/// A null value reports object, so the inherited GetTypeCode then gives TypeCode.Object.
		/// </summary>
		public virtual Type GetValueType()
		{
			object value = this.GetValue();
			if (value == null)
			{
				return typeof(object);
			}
			return value.GetType();
		}

		public virtual TypeCode GetTypeCode()
		{
			return Type.GetTypeCode(this.GetValueType());
		}

		/// <summary>
		/// A value that holds no number, such as an ObjectValue, cannot be read as one.
		/// </summary>
		public virtual int ToInt32()
		{
			throw new InvalidCastException();
		}

		/// <summary>
		/// Any nonzero value is true, and 64-bit values use their full width: a LongValue of
		/// 4294967296 is true even though its ToInt32 is 0.
		/// </summary>
		public virtual bool ToBoolean()
		{
			return this.ToInt64() != 0L;
		}

		public virtual char ToChar()
		{
			return (char)this.ToInt32();
		}

		public virtual sbyte ToSByte()
		{
			return (sbyte)this.ToInt32();
		}

		public virtual byte ToByte()
		{
			return (byte)this.ToInt32();
		}

		public virtual short ToInt16()
		{
			return (short)this.ToInt32();
		}

		public virtual ushort ToUInt16()
		{
			return (ushort)this.ToInt32();
		}

		public virtual uint ToUInt32()
		{
			return (uint)this.ToInt32();
		}

		public virtual long ToInt64()
		{
			return this.ToInt32();
		}

		/// <summary>
		/// Goes through ToUInt32, so a 32-bit value zero-extends: Int32Value(-1) gives 4294967295,
		/// not ulong.MaxValue. LongValue and ULongValue override this.
		/// </summary>
		public virtual ulong ToUInt64()
		{
			return this.ToUInt32();
		}

		public virtual float ToSingle()
		{
			return (float)this.ToDouble();
		}

		/// <summary>
		/// Uses the signed 64-bit reading, so a class that stores unsigned 64-bit values must
		/// override it.
		/// </summary>
		public virtual double ToDouble()
		{
			return this.ToInt64();
		}

		/// <summary>
		/// new IntPtr(long) throws OverflowException on a 4-byte process when the value lies
		/// outside the int32 range.
		/// </summary>
		public virtual IntPtr ToNativeInt()
		{
			return new IntPtr(this.ToInt64());
		}

		public virtual UIntPtr ToUIntPtr()
		{
			return new UIntPtr(this.ToUInt64());
		}

		public virtual unsafe void* ToPointer()
		{
			return this.ToNativeInt().ToPointer();
		}

		/// <summary>
		/// Signed stack types override this to return an unsigned twin; every other class already
		/// reads the way it should.
		/// </summary>
		public virtual StackValue ToUnsignedValue()
		{
			return this;
		}

		/// <summary>
		/// Boxes the value as the given type; the flag asks for the unsigned reading first.
		/// </summary>
		public virtual object ConvertTo(Type type, bool flag)
		{
			// Example: Int32Value(-1) converted to double gives -1.0 without the flag, but
			// 4294967295.0 with it, because UIntValue's ToInt64 zero-extends.
			StackValue value = flag ? this.ToUnsignedValue() : this;
			// Enums are checked before the type-code switch, because Type.GetTypeCode reports an
			// enum's underlying type, and the switch would then return a bare number instead of an
			// enum.
			if (type.IsEnum)
			{
				return Enum.ToObject(type, value.ToInt64());
			}
			// IntPtr and UIntPtr have TypeCode.Object, so without these checks they would fall
			// through to GetValue.
			if (type == typeof(IntPtr))
			{
				return value.ToNativeInt();
			}
			if (type == typeof(UIntPtr))
			{
				return value.ToUIntPtr();
			}
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean:
				return value.ToBoolean();
			case TypeCode.Char:
				return value.ToChar();
			case TypeCode.SByte:
				return value.ToSByte();
			case TypeCode.Byte:
				return value.ToByte();
			case TypeCode.Int16:
				return value.ToInt16();
			case TypeCode.UInt16:
				return value.ToUInt16();
			case TypeCode.Int32:
				return value.ToInt32();
			case TypeCode.UInt32:
				return value.ToUInt32();
			case TypeCode.Int64:
				return value.ToInt64();
			case TypeCode.UInt64:
				return value.ToUInt64();
			case TypeCode.Single:
				return value.ToSingle();
			case TypeCode.Double:
				return value.ToDouble();
			}
			// Other types, object included, receive the stored value as it is, which after the
			// flag may be the unsigned twin's, such as a uint for an Int32Value.
			return value.GetValue();
		}
	}

	/// <summary>
	/// A value that is already a stack type, so Normalize returns it as it is.
	/// </summary>
	private abstract class Accessor : StackValue
	{
		public override Accessor Normalize()
		{
			return this;
		}
	}

	/// <summary>
	/// A storage location.
	/// </summary>
	private abstract class MemoryAccessor : Accessor
	{
	}

	private abstract class CollectionAdapter
	{
		public abstract int GetCount();

		public abstract void SetIndex(int index);
	}

	/// <summary>
	/// Only ToInt32 is overridden, so the inherited ToInt64 sign-extends while the inherited
	/// ToUInt64 zero-extends through ToUInt32.
	/// </summary>
	private sealed class Int32Value : Accessor
	{
		public override int ToInt32()
		{
			return this.intValue;
		}

		/// <summary>
		/// Reinterprets the bits, so -1 becomes 4294967295; ConvertTo calls this when its flag is
		/// set.
		/// </summary>
		public override StackValue ToUnsignedValue()
		{
			return new UIntValue((uint)this.intValue);
		}

		public override StackValue Clone()
		{
			return new Int32Value(this.intValue);
		}

		public override void SetValue(object value)
		{
			// Convert.ToInt32 rounds a double to the nearest integer, with ties going to the even
			// one, and throws OverflowException when the value is out of range.
			this.intValue = Convert.ToInt32(value);
		}

		public override object GetValue()
		{
			return this.intValue;
		}

		public Int32Value(int value)
		{
			this.intValue = value;
		}

		private int intValue;
	}

	private sealed class LongValue : Accessor
	{
		/// <summary>
		/// Keeps only the low 32 bits, so 4294967296 reads as 0.
		/// </summary>
		public override int ToInt32()
		{
			return (int)this.longValue;
		}

		public override long ToInt64()
		{
			return this.longValue;
		}

		public override ulong ToUInt64()
		{
			return (ulong)this.longValue;
		}

		/// <summary>
		/// Reinterprets the bits, so -1 becomes ulong.MaxValue.
		/// </summary>
		public override StackValue ToUnsignedValue()
		{
			return new ULongValue((ulong)this.longValue);
		}

		public override StackValue Clone()
		{
			return new LongValue(this.longValue);
		}

		public override void SetValue(object value)
		{
			this.longValue = Convert.ToInt64(value);
		}

		public override object GetValue()
		{
			return this.longValue;
		}

		public LongValue(long value)
		{
			this.longValue = value;
		}

		private long longValue;
	}
}
