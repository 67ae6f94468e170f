/*
 * Gives the IntegrityVerifier class the operations it uses to check its own assembly: reading the
 * image and its embedded resources, hashing with SHA-1, decrypting with AES and checking an RSA
 * signature over a hash. Nearly every member wraps one library call. HashStreamBytes and
 * RvaToFileOffset hold the only logic. The first feeds a running hash from a stream in
 * buffer-sized pieces, and the second turns a relative virtual address into a file offset through
 * the PE section table. The two static fields are shared by all calls, and protectedAssembly stays
 * null until Initialize runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace AssemblyIntegrity
{
	internal partial class IntegrityVerifier
	{
		#region Variables

		// The provider that holds the bundled public key, set by the first verification.
		private static RSACryptoServiceProvider rsaProvider;

		// The assembly whose resource holds the public key.
		private static Assembly protectedAssembly;

		#endregion

		#region Image

		/// <summary>
		/// Feeds exactly count bytes from the stream's current position into the hash without
		/// finishing it, so more blocks can follow before TransformFinalBlock; for count 10000 and
		/// a 4096-byte buffer it reads 4096, 4096, then 1808, and ReadExactly throws
		/// EndOfStreamException if the stream ends first.
		/// </summary>
		private static void HashStreamBytes(HashAlgorithm hashAlgorithm, Stream stream, uint count, byte[] buffer)
		{
			// Hash the next bytes of the stream, a buffer at a time.
			while (count > 0u)
			{
				int length = (int)Math.Min(count, (uint)buffer.Length);
				stream.ReadExactly(buffer, 0, length);
				hashAlgorithm.TransformBlock(buffer, 0, length, null, 0);
				count -= (uint)length;
			}
		}

		/// <summary>
		/// Each section header is 40 bytes, and skipping its 8-byte name leaves VirtualSize,
		/// VirtualAddress, SizeOfRawData (read and dropped) and PointerToRawData; for rva 0x2050 in
		/// a section at 0x2000 of size 0x1000 whose raw data starts at 0x400, the result is 0x450.
		/// </summary>
		private static uint RvaToFileOffset(uint rva, int sectionCount, long sectionTableOffset, BinaryReader reader)
		{
			// Find the section that holds the address, and the address within its raw data.
			for (int section = 0; section < sectionCount; section++)
			{
				reader.BaseStream.Position = sectionTableOffset + section * 40 + 8L;
				uint virtualSize = reader.ReadUInt32();
				uint virtualAddress = reader.ReadUInt32();
				reader.ReadUInt32();
				uint rawDataPointer = reader.ReadUInt32();
				if (rva >= virtualAddress && rva < virtualAddress + virtualSize)
				{
					return rva - virtualAddress + rawDataPointer;
				}
			}

			// An address outside every section comes back unchanged.
			return rva;
		}

		#endregion

		#region Assembly

		private static void Initialize()
		{
			protectedAssembly = typeof(IntegrityVerifier).Assembly;
		}

		private static void SetUseMachineKeyStore(bool value)
		{
			// The flag is static, so it applies to every RSACryptoServiceProvider created
			// afterwards in the process.
			RSACryptoServiceProvider.UseMachineKeyStore = value;
		}

		private static Type GetTypeFromHandle(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}

		private static string GetLocation(Assembly assembly)
		{
			// Gives an empty string for an assembly loaded from bytes rather than from a file.
			return assembly.Location;
		}

		private static int GetStringLength(string value)
		{
			return value.Length;
		}

		private static bool FileExists(string path)
		{
			return File.Exists(path);
		}

		private static AssemblyName GetAssemblyName(Assembly assembly)
		{
			return assembly.GetName();
		}

		private static string GetSimpleName(AssemblyName name)
		{
			return name.Name;
		}

		private static string Concat(string first, string second)
		{
			return string.Concat(first, second);
		}

		private static long Min(long first, long second)
		{
			return Math.Min(first, second);
		}

		#endregion

		#region Resource

		private static Stream GetManifestResourceStream(Assembly assembly, string name)
		{
			// Null when the assembly has no resource of that name.
			return assembly.GetManifestResourceStream(name);
		}

		private static Stream GetBaseStream(BinaryReader resource)
		{
			return resource.BaseStream;
		}

		private static byte[] ReadResourceBytes(BinaryReader resource, int count)
		{
			return resource.ReadBytes(count);
		}

		private static void CloseResource(BinaryReader resource)
		{
			resource.Close();
		}

		#endregion

		#region Streams

		private static Stream CreateMemoryStream()
		{
			return new MemoryStream();
		}

		private static long GetStreamLength(Stream stream)
		{
			return stream.Length;
		}

		private static long GetPosition(Stream stream)
		{
			return stream.Position;
		}

		private static void SetPosition(Stream stream, long position)
		{
			stream.Position = position;
		}

		private static void ReadStream(Stream stream, byte[] buffer, int offset, int count)
		{
			stream.ReadExactly(buffer, offset, count);
		}

		private static void WriteStream(Stream stream, byte[] buffer, int offset, int count)
		{
			stream.Write(buffer, offset, count);
		}

		private static byte[] ToArray(Stream stream)
		{
			// Only a MemoryStream works here; any other stream throws InvalidCastException.
			return ((MemoryStream)stream).ToArray();
		}

		private static void CloseStream(Stream stream)
		{
			stream.Close();
		}

		private static ushort ReadUInt16(BinaryReader reader)
		{
			return reader.ReadUInt16();
		}

		private static uint ReadUInt32(BinaryReader reader)
		{
			return reader.ReadUInt32();
		}

		private static byte[] ReadBytes(BinaryReader reader, int count)
		{
			return reader.ReadBytes(count);
		}

		#endregion

		#region Cryptography

		private static SymmetricAlgorithm CreateSymmetricAlgorithm()
		{
			return Aes.Create();
		}

		private static void SetCipherMode(SymmetricAlgorithm algorithm, CipherMode mode)
		{
			algorithm.Mode = mode;
		}

		private static ICryptoTransform CreateDecryptor(SymmetricAlgorithm algorithm, byte[] key, byte[] iv)
		{
			return algorithm.CreateDecryptor(key, iv);
		}

		private static void FlushFinalBlock(CryptoStream stream)
		{
			// The last padded block is decrypted and written only when this runs, so output read
			// before it is short.
			stream.FlushFinalBlock();
		}

		private static Encoding GetEncoding()
		{
			return Encoding.UTF8;
		}

		private static string GetString(Encoding encoding, byte[] bytes)
		{
			return encoding.GetString(bytes);
		}

		private static void FromXmlString(RSACryptoServiceProvider rsa, string xml)
		{
			rsa.FromXmlString(xml);
		}

		private static HashAlgorithm CreateHashAlgorithm()
		{
			return SHA1.Create();
		}

		private static string MapNameToOid(string name)
		{
			return CryptoConfig.MapNameToOID(name);
		}

		private static void TransformBlock(HashAlgorithm hashAlgorithm, byte[] buffer, int offset, int count)
		{
			hashAlgorithm.TransformBlock(buffer, offset, count, null, 0);
		}

		private static void TransformFinalBlock(HashAlgorithm hashAlgorithm, byte[] buffer, int offset, int count)
		{
			hashAlgorithm.TransformFinalBlock(buffer, offset, count);
		}

		private static byte[] GetHash(HashAlgorithm hashAlgorithm)
		{
			// Read before TransformFinalBlock, this throws.
			return hashAlgorithm.Hash;
		}

		private static void ReverseBytes(byte[] bytes)
		{
			// Reverses in place, so the caller's array changes.
			Array.Reverse(bytes);
		}

		private static bool VerifyHash(RSACryptoServiceProvider rsa, byte[] hash, string oid, byte[] signature)
		{
			// Returns false when the signature does not match the hash under the loaded key; oid
			// names the hash algorithm, as MapNameToOid gives it.
			return rsa.VerifyHash(hash, oid, signature);
		}

		#endregion
	}

	// Names the types that a method depends on, so that they are kept with it.
	[AttributeUsage(AttributeTargets.Method)]
	internal class DependentTypesAttribute : Attribute
	{
		internal DependentTypesAttribute(Type type)
		{
			Type = type;
		}

		internal Type Type { get; }

		// Holds a type argument.
		internal class TypeHolder<T>
		{
		}
	}
}
