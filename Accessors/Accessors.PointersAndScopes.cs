/*
 * Wraps native-sized integers, enum values, raw memory at an address and reflected fields as
 * StackValue objects. The pointer and enum accessors keep the original value for GetValue and pass
 * numeric conversions to an inner Int32Value or LongValue, chosen by IntPtr.Size or the enum's
 * underlying type. PointerMemoryAccessor reads and writes through Marshal at a fixed address on
 * every call. HandlerScope groups HandlerInfo records by level and ordinal. MethodContext keeps a
 * list of scopes and a stack of indices into it. A FieldAccessor over a field holding a
 * MethodContext turns SetValue(level) into SetIndex, which pushes the indices of scopes at that
 * level.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class Accessors {
	private sealed partial class IntPtrAccessor : Accessors.Accessor {
		/// <summary>
		/// inner is the numeric view of pointer; the constructor and SetValue always rebuild it
		/// right after pointer changes, so the two stay in step.
		/// </summary>
		private Accessors.StackValue inner;
		private IntPtr pointer;
		public override int ToInt32() {
			return this.inner.ToInt32();
		}
		/// <summary>
		/// Built from pointer alone, so the copy gets its own freshly derived inner.
		/// </summary>
		public override Accessors.StackValue Clone() {
			return new Accessors.IntPtrAccessor(this.pointer);
		}
		public override Type GetValueType() {
			return typeof(IntPtr);
		}
		public override uint ToUInt32() {
			return this.inner.ToUInt32();
		}
		public override TypeCode GetTypeCode() {
			return this.inner.GetTypeCode();
		}
		/// <summary>
		/// The unboxing cast needs a boxed IntPtr; any other type throws before either field is
		/// changed.
		/// </summary>
		public override void SetValue(object value) {
			this.pointer = (IntPtr)value;
			this.inner = Accessors.IntPtrAccessor.FromIntPtr(this.pointer);
		}
		public override unsafe void* ToPointer() {
			return this.pointer.ToPointer();
		}
		public override UIntPtr ToUIntPtr() {
			return this.inner.ToUIntPtr();
		}
		public override sbyte ToSByte() {
			return this.inner.ToSByte();
		}
		public override float ToSingle() {
			return this.inner.ToSingle();
		}
		public override short ToInt16() {
			return this.inner.ToInt16();
		}
		public IntPtrAccessor(IntPtr value) {
			this.pointer = value;
			this.inner = Accessors.IntPtrAccessor.FromIntPtr(this.pointer);
		}
		public override object GetValue() {
			return this.pointer;
		}
		public override long ToInt64() {
			return this.inner.ToInt64();
		}
		public override ulong ToUInt64() {
			return this.inner.ToUInt64();
		}
		/// <summary>
		/// Chooses the wrapper from the process bitness: when IntPtr.Size is 4 the value fits an
		/// Int32Value, otherwise a LongValue holds it, e.g. 0x1000 on a 64-bit process becomes
		/// LongValue(4096).
		/// </summary>
		private static Accessors.StackValue FromIntPtr(IntPtr value) {
			if (IntPtr.Size == 4) {
				return new Accessors.Int32Value(value.ToInt32());
			}
			return new Accessors.LongValue(value.ToInt64());
		}
	}
	private sealed partial class UIntPtrAccessor : Accessors.Accessor {
		/// <summary>
		/// inner is rebuilt from pointer in the constructor and in SetValue, so conversions always
		/// reflect the stored pointer.
		/// </summary>
		private Accessors.StackValue inner;
		private UIntPtr pointer;
		public override short ToInt16() {
			return this.inner.ToInt16();
		}
		public override Accessors.StackValue Clone() {
			return new Accessors.UIntPtrAccessor(this.pointer);
		}
		public override ulong ToUInt64() {
			return this.inner.ToUInt64();
		}
		public override int ToInt32() {
			return this.inner.ToInt32();
		}
		public override void SetValue(object value) {
			this.pointer = (UIntPtr)value;
			this.inner = Accessors.UIntPtrAccessor.CreateFromUIntPtr(this.pointer);
		}
		public override byte ToByte() {
			return this.inner.ToByte();
		}
		public override double ToDouble() {
			return this.inner.ToDouble();
		}
		public override uint ToUInt32() {
			return this.inner.ToUInt32();
		}
		public override IntPtr ToNativeInt() {
			return this.inner.ToNativeInt();
		}
		/// <summary>
		/// Returns the stored pointer unchanged rather than a value round-tripped through the
		/// signed inner wrapper.
		/// </summary>
		public override UIntPtr ToUIntPtr() {
			return this.pointer;
		}
		public override object ConvertTo(Type type, bool flag) {
			return this.inner.ConvertTo(type, flag);
		}
		public override object GetValue() {
			return this.pointer;
		}
		public override float ToSingle() {
			return this.inner.ToSingle();
		}
		/// <summary>
		/// Unsigned values are stored in signed wrappers by an explicit cast, so on a 32-bit
		/// process 0xFFFFFFFF becomes Int32Value(-1), and on 64-bit values above long.MaxValue
		/// become negative longs.
		/// </summary>
		private static Accessors.StackValue CreateFromUIntPtr(UIntPtr value) {
			if (IntPtr.Size == 4) {
				return new Accessors.Int32Value((int)value.ToUInt32());
			}
			return new Accessors.LongValue((long)value.ToUInt64());
		}
		public override sbyte ToSByte() {
			return this.inner.ToSByte();
		}
		/// <summary>
		/// Tests the pointer itself: any nonzero address is true.
		/// </summary>
		public override bool ToBoolean() {
			return this.pointer != UIntPtr.Zero;
		}
		public override ushort ToUInt16() {
			return this.inner.ToUInt16();
		}
		public override TypeCode GetTypeCode() {
			return this.inner.GetTypeCode();
		}
		public override long ToInt64() {
			return this.inner.ToInt64();
		}
		public override unsafe void* ToPointer() {
			return this.pointer.ToPointer();
		}
		public UIntPtrAccessor(UIntPtr value) {
			this.pointer = value;
			this.inner = Accessors.UIntPtrAccessor.CreateFromUIntPtr(this.pointer);
		}
	}
	private sealed class EnumAccessor : Accessors.Accessor {
		private Accessors.StackValue inner;
		private Enum enumValue;
		public override double ToDouble() {
			return this.inner.ToDouble();
		}
		public override object GetValue() {
			return this.enumValue;
		}
		public override int ToInt32() {
			return this.inner.ToInt32();
		}
		/// <summary>
		/// Picks the wrapper from the enum's underlying type code. Signed types up to 32 bits widen
		/// through Convert.ToInt32. Unsigned types up to 32 bits go through ToUInt32 and a cast to
		/// int, so a uint-based value of 4294967295 becomes -1. 64-bit types use LongValue. Any
		/// other type code throws InvalidOperationException.
		/// </summary>
		private static Accessors.StackValue FromEnum(Enum @enum) {
			TypeCode typeCode = @enum.GetTypeCode();
			switch (typeCode) {
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.Int32:
			{
				return new Accessors.Int32Value(Convert.ToInt32(@enum));
			}
			case TypeCode.Byte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
			{
				return new Accessors.Int32Value((int)Convert.ToUInt32(@enum));
			}
			case TypeCode.Int64:
			{
				return new Accessors.LongValue(Convert.ToInt64(@enum));
			}
			case TypeCode.UInt64:
			{
				return new Accessors.LongValue((long)Convert.ToUInt64(@enum));
			}
			}
			throw new InvalidOperationException();
		}
		public override long ToInt64() {
			return this.inner.ToInt64();
		}
		/// <summary>
		/// Width follows IntPtr.Size; both branches go through this accessor's own conversions,
		/// which reach inner.
		/// </summary>
		public override UIntPtr ToUIntPtr() {
			ulong value;
			if (IntPtr.Size != 4) {
				value = this.ToUInt64();
			} else {
				value = this.ToUInt32();
			}
			return new UIntPtr(value);
		}
		public override ulong ToUInt64() {
			return this.inner.ToUInt64();
		}
		public override Accessors.StackValue ToUnsignedValue() {
			return this.inner.ToUnsignedValue();
		}
		public override short ToInt16() {
			return this.inner.ToInt16();
		}
		public override byte ToByte() {
			return this.inner.ToByte();
		}
		public override float ToSingle() {
			return this.inner.ToSingle();
		}
		/// <summary>
		/// Null is rejected with ArgumentException, and a non-Enum argument fails the cast before
		/// enumValue changes.
		/// </summary>
		public override void SetValue(object value) {
			if (value == null) {
				throw new ArgumentException();
			}
			this.enumValue = (Enum)value;
			this.inner = Accessors.EnumAccessor.FromEnum(this.enumValue);
		}
		public override TypeCode GetTypeCode() {
			return this.inner.GetTypeCode();
		}
		/// <summary>
		/// Reports the concrete enum type, not its underlying integer type.
		/// </summary>
		public override Type GetValueType() {
			return this.enumValue.GetType();
		}
		/// <summary>
		/// Reads 32 bits on a 32-bit process and 64 bits otherwise, matching the size of IntPtr.
		/// </summary>
		public override IntPtr ToNativeInt() {
			long value;
			if (IntPtr.Size != 4) {
				value = this.ToInt64();
			} else {
				value = this.ToInt32();
			}
			return new IntPtr(value);
		}
		public override sbyte ToSByte() {
			return this.inner.ToSByte();
		}
		public override object ConvertTo(Type type, bool flag) {
			return this.inner.ConvertTo(type, flag);
		}
		public override Accessors.StackValue Clone() {
			return new Accessors.EnumAccessor(this.enumValue);
		}
		public override ushort ToUInt16() {
			return this.inner.ToUInt16();
		}
		public override uint ToUInt32() {
			return this.inner.ToUInt32();
		}
		public EnumAccessor(Enum value) {
			if (value == null) {
				throw new ArgumentException();
			}
			this.enumValue = value;
			this.inner = Accessors.EnumAccessor.FromEnum(this.enumValue);
		}
	}
	private sealed partial class PointerMemoryAccessor : Accessors.MemoryAccessor {
		/// <summary>
		/// ElementType only decides the GetValue and SetValue paths; the numeric conversions read
		/// at address with the width of the requested type. The accessor never allocates or frees
		/// the memory at address.
		/// </summary>
		private Type ElementType;
		private IntPtr address;
		public PointerMemoryAccessor(IntPtr address, Type elementType) {
			this.address = address;
			this.ElementType = elementType;
		}
		public override long ToInt64() {
			return Marshal.ReadInt64(this.address);
		}
		public override IntPtr ToNativeInt() {
			long value;
			if (IntPtr.Size == 4) {
				value = Marshal.ReadInt32(this.address);
			} else {
				value = Marshal.ReadInt64(this.address);
			}
			return new IntPtr(value);
		}
		public override char ToChar() {
			return (char)Marshal.ReadInt16(this.address);
		}
		public override byte ToByte() {
			return Marshal.ReadByte(this.address);
		}
		public override ulong ToUInt64() {
			return (ulong)Marshal.ReadInt64(this.address);
		}
		public override double ToDouble() {
			long value = Marshal.ReadInt64(this.address);
			byte[] bytes = BitConverter.GetBytes(value);
			return BitConverter.ToDouble(bytes, 0);
		}
		public override Accessors.StackValue Clone() {
			return new Accessors.PointerMemoryAccessor(this.address, this.ElementType);
		}
		/// <summary>
		/// Value-type elements are marshalled into a new boxed structure; reference element types
		/// throw InvalidOperationException.
		/// </summary>
		public override object GetValue() {
			if (this.ElementType.IsValueType) {
				return Marshal.PtrToStructure(this.address, this.ElementType);
			}
			throw new InvalidOperationException();
		}
		/// <summary>
		/// The value type is reported as Pointer and the type code as Empty, whatever ElementType
		/// is.
		/// </summary>
		public override Type GetValueType() {
			return typeof(Pointer);
		}
		public override int ToInt32() {
			return Marshal.ReadInt32(this.address);
		}
		public override float ToSingle() {
			return BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(this.address)), 0);
		}
		public override TypeCode GetTypeCode() {
			return TypeCode.Empty;
		}
		/// <summary>
		/// On a 32-bit process the read is cast to uint first, so it zero-extends: a stored -1
		/// gives 0xFFFFFFFF, not a sign-extended 64-bit value.
		/// </summary>
		public override UIntPtr ToUIntPtr() {
			long value;
			if (IntPtr.Size == 4) {
				value = (uint)Marshal.ReadInt32(this.address);
			} else {
				value = Marshal.ReadInt64(this.address);
			}
			return new UIntPtr((ulong)value);
		}
		public override uint ToUInt32() {
			return (uint)Marshal.ReadInt32(this.address);
		}
		public override short ToInt16() {
			return Marshal.ReadInt16(this.address);
		}
		public override sbyte ToSByte() {
			return (sbyte)Marshal.ReadByte(this.address);
		}
		public override ushort ToUInt16() {
			return (ushort)Marshal.ReadInt16(this.address);
		}
		/// <summary>
		/// Null throws ArgumentException. Value-type elements are written with StructureToPtr,
		/// passing false so the old contents are not freed first. Otherwise the width comes from
		/// the runtime type code of value, not from ElementType, so an Int16 writes 2 bytes.
		/// Unsigned values use same-width signed writes, and floats write their bit patterns. Any
		/// other type, e.g. a string, throws ArgumentException.
		/// </summary>
		public override void SetValue(object value) {
			if (value == null) {
				throw new ArgumentException();
			}
			if (this.ElementType.IsValueType) {
				Marshal.StructureToPtr(value, this.address, false);
				return;
			}
			TypeCode typeCode = Type.GetTypeCode(value.GetType());
			switch (typeCode) {
			case TypeCode.Char:
			{
				char value0 = Convert.ToChar(value);
				Marshal.WriteInt16(this.address, value0);
				return;
			}
			case TypeCode.SByte:
			{
				sbyte value1 = Convert.ToSByte(value);
				Marshal.WriteByte(this.address, (byte)value1);
				return;
			}
			case TypeCode.Byte:
			{
				byte value2 = Convert.ToByte(value);
				Marshal.WriteByte(this.address, value2);
				return;
			}
			case TypeCode.Int16:
			{
				short value3 = Convert.ToInt16(value);
				Marshal.WriteInt16(this.address, value3);
				return;
			}
			case TypeCode.UInt16:
			{
				ushort value4 = Convert.ToUInt16(value);
				Marshal.WriteInt16(this.address, (short)value4);
				return;
			}
			case TypeCode.Int32:
			{
				int value5 = Convert.ToInt32(value);
				Marshal.WriteInt32(this.address, value5);
				return;
			}
			case TypeCode.UInt32:
			{
				uint value6 = Convert.ToUInt32(value);
				Marshal.WriteInt32(this.address, (int)value6);
				return;
			}
			case TypeCode.Int64:
			{
				long value7 = Convert.ToInt64(value);
				Marshal.WriteInt64(this.address, value7);
				return;
			}
			case TypeCode.UInt64:
			{
				ulong value8 = Convert.ToUInt64(value);
				Marshal.WriteInt64(this.address, (long)value8);
				return;
			}
			case TypeCode.Single:
			{
				float value9 = Convert.ToSingle(value);
				int num = BitConverter.ToInt32(BitConverter.GetBytes(value9), 0);
				Marshal.WriteInt32(this.address, num);
				return;
			}
			case TypeCode.Double:
			{
				double value10 = Convert.ToDouble(value);
				long val = BitConverter.ToInt64(BitConverter.GetBytes(value10), 0);
				Marshal.WriteInt64(this.address, val);
				return;
			}
			}
			throw new ArgumentException();
		}
	}
	private sealed partial class HandlerInfo
	{
		/// <summary>
		/// Holds the flags, offset and length as given, with no validation.
		/// </summary>
		private int offset;
		private int length;
		private byte flags;
		public HandlerInfo(byte flags, int offset, int length)
		{
			this.flags = flags;
			this.offset = offset;
			this.length = length;
		}
		public int GetLength()
		{
			return this.length;
		}
		public byte GetFlags()
		{
			return this.flags;
		}
		public int GetOffset()
		{
			return this.offset;
		}
	}
	/// <summary>
	/// A group of HandlerInfo records tagged with a level and an ordinal. AddHandler appends in
	/// call order, and GetHandlers returns the live list, not a copy.
	/// </summary>
	private sealed class HandlerScope
	{
		private List<Accessors.HandlerInfo> handlers;
		private int ordinal;
		private int level;
		public HandlerScope(int ordinal, int level)
		{
			this.ordinal = ordinal;
			this.level = level;
			this.handlers = new List<Accessors.HandlerInfo>();
		}
		public List<Accessors.HandlerInfo> GetHandlers()
		{
			return this.handlers;
		}
		public int GetOrdinal()
		{
			return this.ordinal;
		}
		public void AddHandler(byte flags, int offset, int length)
		{
			this.handlers.Add(new Accessors.HandlerInfo(flags, offset, length));
		}
		public int GetLevel()
		{
			return this.level;
		}
		/// <summary>
		/// Sorts a null other before this. Otherwise it sorts by level ascending; within a level
		/// the higher ordinal comes first, because the ordinals are compared the other way round.
		/// Example: same level, this ordinal 5 and other ordinal 2 gives 2.CompareTo(5) &lt; 0, so
		/// this sorts first.
		/// </summary>
		public int CompareTo(Accessors.HandlerScope other)
		{
			int result;
			if (other == null)
			{
				result = 1;
			}
			else
			{
				int num = this.level.CompareTo(other.GetLevel());
				if (num == 0)
				{
					num = other.GetOrdinal().CompareTo(this.ordinal);
				}
				result = num;
			}
			return result;
		}
	}
	/// <summary>
	/// Treats the field's current value as a CollectionAdapter. GetValue returns its GetCount
	/// boxed, and SetValue unboxes an int and hands it to SetIndex. A field holding anything else
	/// fails the cast.
	/// </summary>
	private sealed class FieldAccessor : Accessors.MemoryAccessor {
		private object target;
		private FieldInfo field;
		public override Accessors.StackValue Clone()
		{
			return new Accessors.FieldAccessor(this.field, this.target);
		}
		public override object GetValue()
		{
			return ((Accessors.CollectionAdapter)this.field.GetValue(this.target)).GetCount();
		}
		public override void SetValue(object value)
		{
			((Accessors.CollectionAdapter)this.field.GetValue(this.target)).SetIndex((int)value);
		}
		public FieldAccessor(FieldInfo field, object target)
		{
			this.field = field;
			this.target = target;
		}
	}
	private sealed partial class MethodContext : Accessors.CollectionAdapter {
		/// <summary>
		/// matches holds indices into entries, not scopes; entries is the caller's list, kept by
		/// reference.
		/// </summary>
		private Stack<int> matches;
		private List<Accessors.HandlerScope> entries;
		public MethodContext(List<Accessors.HandlerScope> entries)
		{
			this.entries = entries;
			this.matches = new Stack<int>();
		}
		public int GetStackDepth()
		{
			return this.matches.Count;
		}
		/// <summary>
		/// Scans all entries in list order and pushes every index whose level equals the argument,
		/// so the last match pops first. Example: levels [0,1,1] with SetIndex(1) pushes 1 then 2,
		/// and PopNode returns entries[2]. No match pushes nothing, and repeated calls push
		/// duplicates.
		/// </summary>
		public override void SetIndex(int level)
		{
			int num = 0;
			while (num < this.entries.Count)
			{
				if (this.entries[num].GetLevel() == level)
				{
					this.matches.Push(num);
				}
				num++;
			}
		}
		/// <summary>
		/// Pop and Peek on an empty Stack throw InvalidOperationException, so callers can check
		/// GetStackDepth first.
		/// </summary>
		public Accessors.HandlerScope PopNode()
		{
			return this.entries[this.matches.Pop()];
		}
		public Accessors.HandlerScope PeekNode()
		{
			return this.entries[this.matches.Peek()];
		}
		/// <summary>
		/// Reports zero no matter how many indices are stacked; GetStackDepth gives the stack size.
		/// </summary>
		public override int GetCount()
		{
			return 0;
		}
	}
}
