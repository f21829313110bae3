/*
 * Pins with xUnit how the Accessors value stack handles values. Typed values narrow by keeping low
 * bits, widen by sign or zero extension, and Normalize folds them onto Int32Value or LongValue.
 * ConvertTo boxes a value into a requested type. Further tests cover enum and native-int
 * accessors, raw memory written through a pointer, object comparison, pointer difference and
 * ordering, and how handler scopes sort and stack inside a MethodContext.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

// The value stack's classes are private to Accessors, so its tests stand inside the class.
public partial class Accessors
{
	public class Tests
	{
		[Fact]
		public void TypedValuesWrapNormalizeCloneAndRejectOverflow()
		{
			Assert.Equal(-56, new ByteValue(200).ToSByte());
			// Widening follows the source's sign: sbyte -1 extends to all ones, so it reads back
			// as uint.MaxValue.
			Assert.Equal(4294967295u, new SByteValue(-1).ToUInt32());
			Assert.Equal(-1, new UIntValue(uint.MaxValue).ToInt32());
			Assert.Equal(4294967295L, new UIntValue(uint.MaxValue).ToInt64());
			Assert.Equal(-1L, new ULongValue(ulong.MaxValue).ToInt64());
			Assert.Equal(18446744073709551615d, new ULongValue(ulong.MaxValue).ToDouble());
			Assert.Equal((byte)0x41, new CharValue('\u0141').ToByte());

			Accessor normalized = new BoolValue(true).Normalize();
			Assert.IsType<Int32Value>(normalized);
			Assert.Equal(1, normalized.ToInt32());
			normalized = new ULongValue(ulong.MaxValue).Normalize();
			Assert.IsType<LongValue>(normalized);
			Assert.Equal(-1L, normalized.GetValue());
			// Normalize on an already normalized value returns that same instance, not a copy.
			Assert.Same(normalized, normalized.Normalize());

			StackValue original = new UIntValue(7);
			// The clone is independent: setting the original to 9 leaves the copy at 7.
			StackValue copy = original.Clone();
			original.SetValue(9);
			Assert.Equal(7u, copy.GetValue());
			Assert.Equal(9u, original.GetValue());

			ByteValue byteValue = new ByteValue(1);
			// 300 does not fit a byte, so SetValue throws instead of wrapping to 44, and the old
			// value 1 stays.
			Assert.Throws<OverflowException>(() => byteValue.SetValue(300));
			Assert.Equal((byte)1, byteValue.GetValue());
		}

		[Fact]
		public void ConvertToBoxesThroughTheStackRules()
		{
			Int32Value minusOne = new Int32Value(-1);
			// The flag picks the extension: false sign-extends -1 to -1L, while true zero-extends
			// its 32 bits to 4294967295.
			Assert.Equal(-1L, minusOne.ConvertTo(typeof(long), false));
			Assert.Equal(4294967295L, minusOne.ConvertTo(typeof(long), true));
			// Narrower targets keep the low bits, 0xFFFF for ushort, and -1 converts to bool as
			// true.
			Assert.Equal(ushort.MaxValue, minusOne.ConvertTo(typeof(ushort), false));
			Assert.Equal(true, minusOne.ConvertTo(typeof(bool), false));
			Assert.Equal(UIntEnum.Max, minusOne.ConvertTo(typeof(UIntEnum), false));
			Assert.Equal(new IntPtr(-1), minusOne.ConvertTo(typeof(IntPtr), false));
			Assert.Equal(new UIntPtr(uint.MaxValue), minusOne.ConvertTo(typeof(UIntPtr), false));
			Assert.Equal(-1, minusOne.ConvertTo(typeof(object), false));
			// With the flag set, long -1 is read as ulong.MaxValue before converting, giving about
			// 1.8e19 rather than -1.
			Assert.Equal(18446744073709551615d, new LongValue(-1).ConvertTo(typeof(double), true));
			Assert.Throws<InvalidCastException>(() => new ObjectValue("x").ToInt32());
		}

		public enum ByteEnum : byte { High = 200 }

		public enum UIntEnum : uint { Max = uint.MaxValue }

		public enum ULongEnum : ulong { Max = ulong.MaxValue }

		[Fact]
		public void EnumAccessorWidensTheUnderlyingValue()
		{
			EnumAccessor byteEnum = new EnumAccessor(ByteEnum.High);
			Assert.Equal(ByteEnum.High, byteEnum.GetValue());
			Assert.Equal(typeof(ByteEnum), byteEnum.GetValueType());
			// The byte enum's 200 widens unchanged, and its type code reports Int32 rather than
			// Byte.
			Assert.Equal(200L, byteEnum.ToInt64());
			Assert.Equal(TypeCode.Int32, byteEnum.GetTypeCode());

			EnumAccessor uintEnum = new EnumAccessor(UIntEnum.Max);
			// A uint enum's uint.MaxValue comes back from ToInt64 as -1, so its 32 bits are
			// sign-extended, yet ToUInt32 returns it whole.
			Assert.Equal(-1L, uintEnum.ToInt64());
			Assert.Equal(uint.MaxValue, uintEnum.ToUInt32());

			EnumAccessor ulongEnum = new EnumAccessor(ULongEnum.Max);
			Assert.Equal(-1L, ulongEnum.ToInt64());
			Assert.Equal(ulong.MaxValue, ulongEnum.ToUInt64());
			Assert.Equal(TypeCode.Int64, ulongEnum.GetTypeCode());

			// A null is rejected with ArgumentException both when the accessor is built and when
			// it is set.
			Assert.Throws<ArgumentException>(() => new EnumAccessor(null));
			Assert.Throws<ArgumentException>(() => byteEnum.SetValue(null));
		}

		[Fact]
		public void NativeIntsReadAPointerAbove32BitsWhole()
		{
			// 0x123456789 needs more than 32 bits, so this runs only in a 64-bit process, where
			// IntPtr's long constructor does not throw; ToInt32 keeps the low 32 bits, 0x23456789.
			IntPtrAccessor signed = new IntPtrAccessor(new IntPtr(0x123456789L));
			Assert.Equal(0x123456789L, signed.ToInt64());
			Assert.Equal(0x123456789UL, signed.ToUInt64());
			Assert.Equal(0x23456789, signed.ToInt32());
			signed.SetValue(new IntPtr(-2));
			Assert.Equal(new IntPtr(-2), signed.GetValue());
			Assert.Equal(-2L, signed.ToInt64());

			UIntPtrAccessor unsigned = new UIntPtrAccessor(new UIntPtr(0x100000002UL));
			Assert.Equal(0x100000002UL, unsigned.ToUInt64());
			// 0x100000002 cut to 32 bits is 2.
			Assert.Equal(2, unsigned.ToInt32());
			unsigned.SetValue(new UIntPtr(7));
			Assert.Equal(7L, unsigned.ToInt64());
			Assert.Equal(new UIntPtr(7), unsigned.GetValue());
		}

		public struct Pair
		{
			public int First;
			public int Second;
		}

		[Fact]
		public void PointerMemoryWritesByTheValuesType()
		{
			// 16 bytes hold the widest value written here, a double or a Pair of two ints, and
			// finally frees them even when an assert fails.
			IntPtr memory = Marshal.AllocHGlobal(16);
			try
			{
				PointerMemoryAccessor location = new PointerMemoryAccessor(memory, typeof(object));
				// The clone is taken before any write yet reads every later write, so it reads the
				// same memory rather than a copied value.
				StackValue clone = location.Clone();
				// Writes are sized by the value's own type: -1L sets all 8 bytes to 0xFF, then
				// byte 2 replaces only the first, so a little-endian 16-bit read gives 0xFF02 =
				// -254.
				location.SetValue(-1L);
				location.SetValue((byte)2);
				Assert.Equal((short)-254, clone.ToInt16());
				location.SetValue((short)5);
				// The short 5 overwrites two bytes, leaving 0xFFFFFFFFFFFF0005, which is -65536 +
				// 5 = -65531.
				Assert.Equal(-65531L, clone.ToInt64());
				location.SetValue(1.0f);
				// The float's 4 bytes read as an int give its IEEE 754 bit pattern 0x3F800000 =
				// 1065353216.
				Assert.Equal(1065353216, clone.ToInt32());
				Assert.Equal(1.0f, clone.ToSingle());
				location.SetValue(2.5d);
				Assert.Equal(2.5d, clone.ToDouble());
				Assert.Throws<ArgumentException>(() => location.SetValue("text"));
				Assert.Throws<InvalidOperationException>(() => location.GetValue());

				// Declared as Pair, the same memory round-trips the struct, and ToInt32 reads its
				// first field, 3.
				PointerMemoryAccessor pair = new PointerMemoryAccessor(memory, typeof(Pair));
				pair.SetValue(new Pair { First = 3, Second = 4 });
				Assert.Equal(new Pair { First = 3, Second = 4 }, pair.GetValue());
				Assert.Equal(3, pair.ToInt32());
			}
			finally
			{
				Marshal.FreeHGlobal(memory);
			}
		}

		[Fact]
		public void ObjectValueComparesByReference()
		{
			object shared = new object();
			// Equal references, including two nulls, give 64, but two separate boxes of the equal
			// value 1 do not, so equality here goes by reference.
			Assert.Equal(64, ObjectValue.CompareValues(new ObjectValue(shared), new ObjectValue(shared)).GetValue());
			Assert.Equal(64, ObjectValue.CompareValues(new ObjectValue(null), new ObjectValue(null)).GetValue());
			Assert.Equal(8, ObjectValue.CompareValues(new ObjectValue(1), new ObjectValue(1)).GetValue());
			Assert.Equal(1, ObjectValue.CompareValues(new ObjectValue(1), new ObjectValue(null)).GetValue());
		}

		private static unsafe PointerValue IntPointer(long address)
		{
			return new PointerValue(Pointer.Box((void*)address, typeof(int*)), typeof(int*));
		}

		[Fact]
		public void PointerDifferenceAndOrder()
		{
			// The result keeps the pointer's type int* and is 100 - 40 = 60, not scaled by the
			// size of int.
			StackValue difference = PointerValue.Difference(IntPointer(100), new Int32Value(40), false, false);
			Assert.IsType<PointerValue>(difference);
			Assert.Equal(typeof(int*), difference.GetValueType());
			Assert.Equal(60L, difference.ToInt64());
			// An integer minus a pointer works too, 2 - 5 = -3; with the third argument true the
			// same kind of underflow throws OverflowException instead.
			Assert.Equal(-3L, PointerValue.Difference(new Int32Value(2), IntPointer(5), false, true).ToInt64());
			Assert.Throws<OverflowException>(() => PointerValue.Difference(IntPointer(2), new Int32Value(5), true, true));
			// A zero difference converts to false and the nonzero 60 to true.
			Assert.False(PointerValue.Difference(IntPointer(100), IntPointer(100), false, false).ToBoolean());
			Assert.True(difference.ToBoolean());

			// In these cases a larger left value gives 1, a smaller one 8 and equal ones 64; with
			// the last argument true, long -1 ranks above 1 as all-ones unsigned, so 8 becomes 1.
			Assert.Equal(1, PointerValue.CompareOrder(IntPointer(100), new Int32Value(40), false).GetValue());
			Assert.Equal(8, PointerValue.CompareOrder(new Int32Value(40), IntPointer(100), false).GetValue());
			Assert.Equal(64, PointerValue.CompareOrder(IntPointer(40), new Int32Value(40), true).GetValue());
			Assert.Equal(8, PointerValue.CompareOrder(new LongValue(-1), IntPointer(1), false).GetValue());
			Assert.Equal(1, PointerValue.CompareOrder(new LongValue(-1), IntPointer(1), true).GetValue());
		}

		private sealed class ContextHolder
		{
			public CollectionAdapter Context;
		}

		[Fact]
		public void HandlerScopesOrderAddAndMatch()
		{
			HandlerScope first = new HandlerScope(1, 0);
			HandlerScope second = new HandlerScope(2, 0);
			HandlerScope inner = new HandlerScope(0, 1);
			// Scope (1,0) sorts before (0,1) but after (2,0), and any scope sorts after null.
			Assert.True(first.CompareTo(inner) < 0);
			Assert.True(first.CompareTo(second) > 0);
			Assert.Equal(1, first.CompareTo(null));

			first.AddHandler(2, 10, 20);
			HandlerInfo handler = Assert.Single(first.GetHandlers());
			Assert.Equal((byte)2, handler.GetFlags());
			Assert.Equal(10, handler.GetOffset());
			Assert.Equal(20, handler.GetLength());

			MethodContext context = new MethodContext(new List<HandlerScope> { first, inner, second });
			// Setting index 0 and then 5 stacks two scopes, second over first, while inner is not
			// pushed; popping past them throws.
			context.SetIndex(0);
			context.SetIndex(5);
			Assert.Equal(2, context.GetStackDepth());
			Assert.Same(second, context.PeekNode());
			Assert.Same(second, context.PopNode());
			Assert.Same(first, context.PopNode());
			Assert.Throws<InvalidOperationException>(() => context.PopNode());

			ContextHolder holder = new ContextHolder { Context = context };
			FieldAccessor field = new FieldAccessor(typeof(ContextHolder).GetField("Context"), holder);
			// Writing 1 through a FieldAccessor on the field holding the context leaves inner,
			// list item 1, on top, and reading the field back gives 0.
			field.SetValue(1);
			Assert.Same(inner, context.PeekNode());
			Assert.Equal(0, field.GetValue());
		}
	}
}
