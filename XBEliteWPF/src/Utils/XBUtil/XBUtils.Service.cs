using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace XBEliteWPF.Utils.XBUtil
{
    /// <summary>
    /// Byte conversion of the service's structures and other service-side helpers.
    /// </summary>
    public static partial class XBUtils
    {
        /// <summary>
        /// Marshals a structure into its bytes. With size &gt;= 0 the result is cut to (or padded
        /// with zeros up to) that many bytes. Returns null if the structure cannot be marshalled.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj, int size = -1)
        {
            if (obj == null)
            {
                return null;
            }
            IntPtr ptr = IntPtr.Zero;
            try
            {
                int structSize = Marshal.SizeOf(obj);
                ptr = Marshal.AllocHGlobal(structSize);
                Marshal.StructureToPtr(obj, ptr, false);
                byte[] bytes = new byte[size >= 0 ? size : structSize];
                Marshal.Copy(ptr, bytes, 0, Math.Min(bytes.Length, structSize));
                Marshal.DestroyStructure(ptr, obj.GetType());
                return bytes;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
        }

        /// <summary>
        /// Reads a structure from the front of bytes. Bytes missing at the end read as zeros.
        /// </summary>
        public static T ByteArrayToStructure<T>(byte[] bytes) where T : struct
        {
            int structSize = Marshal.SizeOf<T>();
            IntPtr ptr = Marshal.AllocHGlobal(structSize);
            try
            {
                byte[] buffer = new byte[structSize];
                Buffer.BlockCopy(bytes, 0, buffer, 0, Math.Min(bytes.Length, structSize));
                Marshal.Copy(buffer, 0, ptr, structSize);
                return Marshal.PtrToStructure<T>(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public static uint RNGRandomUInt32()
        {
            byte[] bytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
