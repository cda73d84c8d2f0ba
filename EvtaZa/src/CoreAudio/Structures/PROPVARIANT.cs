/*
 * Mirrors the native PROPVARIANT layout so property values can be exchanged with Windows APIs: a
 * 16-bit type tag at offset 0, three reserved shorts, then a union of overlapping value fields at
 * offset 8. Value reads the tag and returns the matching union field boxed, dereferencing the
 * pointer for string, GUID and blob types. GetBlobAsArrayOf reinterprets a blob as an array of
 * structs. FromLong builds a variant to pass in, and Clear hands the struct to ole32's
 * PropVariantClear.
 */
namespace EvtaZa.CoreAudio.Structures {
        using System;
        using System.Runtime.InteropServices;
        using System.Runtime.CompilerServices;
        using System.IO;

        /// <summary>
        /// Explicit layout puts every value field at offset 8, so which field is meaningful depends
        /// only on vt. Reading a field that does not match the tag reinterprets the same bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct PROPVARIANT {
                // Fields
                [FieldOffset(0)]
                private short vt;
                [FieldOffset(2)]
                private short reserved1;
                [FieldOffset(4)]
                private short reserved2;
                [FieldOffset(6)]
                private short reserved3;
                [FieldOffset(8)]
                private sbyte cVal;
                [FieldOffset(8)]
                private byte bVal;
                [FieldOffset(8)]
                private short iVal;
                [FieldOffset(8)]
                private ushort uiVal;
                [FieldOffset(8)]
                private int lVal;
                [FieldOffset(8)]
                private uint ulVal;
                [FieldOffset(8)]
                private int intVal;
                [FieldOffset(8)]
                private uint uintVal;
                [FieldOffset(8)]
                private long hVal;
                [FieldOffset(8)]
                private ulong uhVal;
                [FieldOffset(8)]
                private float fltVal;
                [FieldOffset(8)]
                private double dblVal;
                [FieldOffset(8)]
                private bool boolVal;
                [FieldOffset(8)]
                private int scode;
                [FieldOffset(8)]
                private DateTime date;
                [FieldOffset(8)]
                private System.Runtime.InteropServices.ComTypes.FILETIME filetime;
                /// <summary>
                /// Read by GetBlob and GetBlobAsArrayOf through its Length and Data members.
                /// </summary>
                [FieldOffset(8)]
                private BLOB blobVal;
                /// <summary>
                /// Holds the pointer for pointer-valued types; the string and GUID cases of Value
                /// dereference it.
                /// </summary>
                [FieldOffset(8)]
                private IntPtr pointerValue;

                // Methods
                [DllImport("ole32.dll")]
                private static extern int PropVariantClear(ref PROPVARIANT pvar);

                /// <summary>
                /// 20 is VarEnum.VT_I8, the tag that Value maps back to hVal, so FromLong(x).Value
                /// returns x as a boxed long.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public static PROPVARIANT FromLong(long value) {
                        return new PROPVARIANT() { vt = 20, hVal = value };
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                private byte[] GetBlob() {
                        // Copies Length bytes from unmanaged Data into a new managed array, so the
                        // result does not depend on the native memory afterwards.
                        byte[] blob = new byte[this.blobVal.Length];
                        Marshal.Copy(this.blobVal.Data, blob, 0, blob.Length);
                        return blob;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public T[] GetBlobAsArrayOf<T>() {
                        int blobLength = this.blobVal.Length;
                        // The element size comes from marshalling a default instance of T, so T
                        // must be constructible by Activator.CreateInstance.
                        int elementSize = Marshal.SizeOf(Activator.CreateInstance(typeof(T)));
                        // Example: a 12-byte blob of 4-byte structs gives 3 elements, read at
                        // offsets 0, 4 and 8. A 10-byte blob throws InvalidDataException with a
                        // message formatted from the two sizes.
                        if ((blobLength % elementSize) != 0) {
                                throw new InvalidDataException(string.Format(Bom6wduFMbvfxqeqs9.P3rujkiV8mRMEcZPw3.kltJBcCeLv(11350), blobLength, elementSize));
                        }
                        int length = blobLength / elementSize;
                        T[] elements = new T[length];
                        for (int index = 0; index < length; index++) {
                                // Each element is marshalled from Data plus index times
                                // elementSize. Data is converted to long before adding, so the
                                // full pointer width is kept.
                                elements[index] = (T)Marshal.PtrToStructure(new IntPtr(((long)this.blobVal.Data) + (index * elementSize)), typeof(T));
                        }
                        return elements;
                }


                // Properties
                public VarEnum DataType {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                // Returns the raw tag as VarEnum, including flag bits such as
                                // VT_VECTOR.
                                return (VarEnum)this.vt;
                        }
                }

                public object Value {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                VarEnum variantType = this.DataType;
                                // Only the listed tags are decoded. Any other tag, VT_EMPTY
                                // included, falls through to the NotImplementedException, whose
                                // message ends with the tag name.
                                switch (variantType) {
                                        case VarEnum.VT_I1:
                                                return this.cVal;
                                        case VarEnum.VT_I2:
                                                return this.iVal;
                                        case VarEnum.VT_INT:
                                                return this.intVal;
                                        case VarEnum.VT_I4:
                                                return this.lVal;
                                        case VarEnum.VT_I8:
                                                return this.hVal;
                                        case VarEnum.VT_UI4:
                                                return this.ulVal;
                                        case VarEnum.VT_UI8:
                                                return this.uhVal;
                                        case VarEnum.VT_LPWSTR:
                                                // The union holds a pointer to a null-terminated
                                                // UTF-16 string, which is copied into a managed
                                                // string.
                                                return Marshal.PtrToStringUni(this.pointerValue);
                                        // A byte vector and a blob are both read through blobVal,
                                        // as a length followed by a data pointer, and returned as
                                        // a byte array.
                                        case (VarEnum.VT_UI1 | VarEnum.VT_VECTOR):
                                        case VarEnum.VT_BLOB:
                                                return this.GetBlob();
                                        case VarEnum.VT_CLSID:
                                                // The GUID is copied out of the memory that
                                                // pointerValue points to.
                                                return ((Guid)Marshal.PtrToStructure(this.pointerValue, typeof(Guid)));
                                }
                                throw new NotImplementedException(Bom6wduFMbvfxqeqs9.P3rujkiV8mRMEcZPw3.kltJBcCeLv(11448) + variantType);
                        }
                }


                // Methods
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void Clear() {
                        // PropVariantClear frees memory the variant owns and resets it to
                        // VT_EMPTY, after which Value throws; its HRESULT is ignored. Copies of
                        // the struct taken earlier still hold the old pointer fields.
                        PROPVARIANT.PropVariantClear(ref this);
                }
        }


}
