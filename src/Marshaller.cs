/*
 * Custom marshalers that move strings between managed code and native NUL-terminated UTF-8 for
 * interop signatures. FromUTF8 works only from native to managed. ToUTF8 and ToUTF8Array work only
 * from managed to native, and their unused direction returns null. Native buffers come from
 * AllocHGlobal and are freed in CleanUpNativeData after the call. ToUTF8Array hands out a pointer
 * four bytes past its block, and its cleanup depends on that offset to find the count and the
 * block start.
 */
using System;
using System.Runtime.InteropServices;

namespace ChartDirector
{
    // Custom Marshallers

    // FromUTF8 converts a NULL-termindated UTF-8 string in unmanaged memory to a managed String.
    class FromUTF8 : ICustomMarshaler
    {
        /// <summary>
        /// The runtime passes a cookie string, which is ignored, and each call returns a new
        /// stateless instance.
        /// </summary>
        public static ICustomMarshaler GetInstance(string s)
        {
            return new FromUTF8();
        }

        public void CleanUpManagedData(object obj)
        {
        }

        public void CleanUpNativeData(IntPtr ptr)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }

        public IntPtr MarshalManagedToNative(object obj)
        {
            return IntPtr.Zero;
        }

        public object MarshalNativeToManaged(IntPtr ptr)
        {
            if (IntPtr.Zero == ptr)
            {
                return null;
            }
            else
            {
                // Scans for the zero terminator to get the length, so bytes 41 42 00 give len 2
                // and "AB". The native memory is left alone because CleanUpNativeData does nothing
                // here.
                int len = 0;
                while (Marshal.ReadByte(ptr, len) != 0)
                    ++len;

                byte[] buffer = new byte[len];
                Marshal.Copy(ptr, buffer, 0, len);

                return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }
    }

    // ToUTF8 converts a String into an allocated NULL-terminated UTF-8 native string.    
    class ToUTF8 : ICustomMarshaler
    {
        public static ICustomMarshaler GetInstance(string s)
        {
            return new ToUTF8();
        }

        public void CleanUpManagedData(Object obj)
        {
        }

        public void CleanUpNativeData(IntPtr ptr)
        {
            if (IntPtr.Zero != ptr)
                Marshal.FreeHGlobal(ptr);
        }

        public int GetNativeDataSize()
        {
            return -1;
        }

        public unsafe IntPtr MarshalManagedToNative(object obj)
        {
            if (obj == null)
                return IntPtr.Zero;

            byte[] buffer = System.Text.Encoding.UTF8.GetBytes((string) obj);
            // One extra byte holds the NUL terminator, so "é" encodes to 2 bytes and 3 are
            // allocated.
            IntPtr ptr = Marshal.AllocHGlobal(buffer.Length + 1);
            Marshal.Copy(buffer, 0, ptr, buffer.Length);
            Marshal.WriteByte(ptr, buffer.Length, 0);
            return ptr;
        }

        public Object MarshalNativeToManaged(IntPtr ptr)
        {
            return null;
        }
    }

    // ToUTF8Array converts a String array into an allocated array of NULL-terminated UTF-8 native strings.
    class ToUTF8Array : ICustomMarshaler
    {
        public static ICustomMarshaler GetInstance(string s)
        {
            return new ToUTF8Array();
        }

        public void CleanUpManagedData(Object obj)
        {
        }

        public unsafe void CleanUpNativeData(IntPtr ptr)
        {
            if (IntPtr.Zero != ptr)
            {
                // The element count sits in the four bytes before ptr, where
                // MarshalManagedToNative wrote it.
                int size = Marshal.ReadInt32(ptr, -4);

                for (int n = 0; n < size; ++n)
                {
                    int entry = Marshal.ReadInt32(ptr, n * 4);
                    if (entry != 0)
                        Marshal.FreeHGlobal(new IntPtr(entry));
                }

                // Steps back four bytes to free the block at the address AllocHGlobal returned.
                Marshal.FreeHGlobal(new IntPtr(ptr.ToInt32() - 4));
            }
        }

        public int GetNativeDataSize()
        {
            return -1;
        }

        public unsafe IntPtr MarshalManagedToNative(object obj)
        {
            if (obj == null)
                return IntPtr.Zero;

            string[] managedStrArray = (string[]) obj;
            // An empty array is passed as a null pointer, so no count block exists and cleanup
            // skips it.
            if (managedStrArray.Length == 0)
                return IntPtr.Zero;

            // The layout is a 4-byte count followed by one 4-byte entry per string. Three strings
            // take 16 bytes, with the count at offset 0 and the entries at offsets 4, 8 and 12.
            IntPtr ptr = Marshal.AllocHGlobal(managedStrArray.Length * 4 + 4);
            Marshal.WriteInt32(ptr, managedStrArray.Length);

            // A null element is stored as a zero entry, which cleanup skips when it frees the
            // entries.
            for (int n = 0; n < managedStrArray.Length; ++n)
                if (managedStrArray[n] == null)
                    Marshal.WriteInt32(ptr, n * 4 + 4, 0);
                else
                {
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(managedStrArray[n]);
                    IntPtr entry = Marshal.AllocHGlobal(buffer.Length + 1);
                    Marshal.Copy(buffer, 0, entry, buffer.Length);
                    Marshal.WriteByte(entry, buffer.Length, 0);
                    Marshal.WriteInt32(ptr, n * 4 + 4, entry.ToInt32());
                }

            // The return value is seen as the address of the first string
            return new IntPtr(ptr.ToInt32() + 4);
        }

        public Object MarshalNativeToManaged(IntPtr ptr)
        {
            return null;
        }
    }
}
