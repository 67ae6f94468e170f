/*
 * Checks that the file this assembly was loaded from still matches an RSA signature kept inside
 * it, and throws if it does not. VerifyIntegrity decrypts a public key from a manifest resource
 * into the static rsaProvider. It then hashes the PE image, zeroing the checksum and the security
 * directory and skipping the strong name signature bytes, and verifies the stored signature
 * against that hash. Any failure after the key stage counts as tampering.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace AssemblyIntegrity
{
	internal partial class IntegrityVerifier
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DependentTypesAttribute(typeof(DependentTypesAttribute.TypeHolder<object>[]))]
		internal static void VerifyIntegrity()
		{
			// rsaProvider is assigned before any file checks, so it acts as a run-once guard: a
			// call that returned early is never retried.
			if (rsaProvider != null)
			{
				return;
			}

			Initialize();
			SetUseMachineKeyStore(true);
			rsaProvider = new RSACryptoServiceProvider();

			string location = GetLocation(GetTypeFromHandle(typeof(IntegrityVerifier).TypeHandle).Assembly);
			// An assembly with no file path is skipped, not reported as tampered.
			if (location == null || GetStringLength(location) == 0)
			{
				return;
			}

			HashAlgorithm hashAlgorithm;
			string hashOid;
			try
			{
				hashAlgorithm = CreateHashAlgorithm();
				hashOid = MapNameToOid("SHA1");
				if (!FileExists(location))
				{
					return;
				}
			}
			catch
			{
				// Failing to build the hash or to resolve the SHA1 OID ends the check silently.
				return;
			}

			bool tampered = false;

			// Decrypt the bundled public key and load it into the RSA provider.
			try
			{
				// Any failure reading, decrypting or parsing the key resource marks the assembly
				// tampered.
				BinaryReader resourceReader = new BinaryReader(GetManifestResourceStream(protectedAssembly, "Mjn0oNXqnjP6uBnpe1.B2IBeAlFHD6cO4SPGH"));
				SetPosition(GetBaseStream(resourceReader), 0L);
				byte[] encryptedKey = ReadResourceBytes(resourceReader, (int)GetStreamLength(GetBaseStream(resourceReader)));

				byte[] key = Encoding.ASCII.GetBytes("RESOURCE_KEY_PLACEHOLDER_32BYTES");
				byte[] iv = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

				SymmetricAlgorithm algorithm = CreateSymmetricAlgorithm();
				SetCipherMode(algorithm, CipherMode.CBC);
				ICryptoTransform decryptor = CreateDecryptor(algorithm, key, iv);
				Stream output = CreateMemoryStream();
				CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
				WriteStream(cryptoStream, encryptedKey, 0, encryptedKey.Length);
				FlushFinalBlock(cryptoStream);
				FromXmlString(rsaProvider, GetString(GetEncoding(), ToArray(output)));
				CloseStream(output);
				CloseStream(cryptoStream);
				CloseResource(resourceReader);
			}
			catch
			{
				tampered = true;
			}

			// Hash the image, leaving out the checksum, the security directory and the strong name signature.
			if (!tampered)
			{
				try
				{
					FileStream fileStream = new FileStream(location, FileMode.Open, FileAccess.Read, FileShare.Read);
					BinaryReader reader = new BinaryReader(fileStream);
					byte[] buffer = new byte[65536];

					// The layout assumes the optional header starts at file offset 152; its first
					// UInt16 is the magic, where 523 (0x20B) means PE32+.
					HashStreamBytes(hashAlgorithm, fileStream, 152u, buffer);
					bool isPe32 = ReadUInt16(reader) != 523;
					int optionalHeaderLength = isPe32 ? 96 : 112;

					// Rewind so the magic is hashed too; bytes 64 to 67 of the optional header are
					// the CheckSum field in both formats.
					SetPosition(fileStream, 152L);
					ReadStream(fileStream, buffer, 0, optionalHeaderLength);
					buffer[64] = 0;
					buffer[65] = 0;
					buffer[66] = 0;
					buffer[67] = 0;
					TransformBlock(hashAlgorithm, buffer, 0, optionalHeaderLength);

					// The 16 data directories take 8 bytes each; bytes 32 to 39 are entry 4, the
					// certificate table.
					ReadStream(fileStream, buffer, 0, 128);
					for (int i = 32; i < 40; i++)
					{
						buffer[i] = 0;
					}
					TransformBlock(hashAlgorithm, buffer, 0, 128);

					long sectionTableOffset = GetPosition(fileStream);
					// Offset 134 is NumberOfSections in the COFF header.
					SetPosition(fileStream, 134L);
					int sectionCount = ReadUInt16(reader);
					SetPosition(fileStream, sectionTableOffset);
					HashStreamBytes(hashAlgorithm, fileStream, (uint)(sectionCount * 40), buffer);
					long sectionDataStart = GetPosition(fileStream);

					// 360 and 376 are data directory 14, the CLI header, for PE32 and PE32+.
					SetPosition(fileStream, isPe32 ? 360L : 376L);
					uint clrHeaderRva = ReadUInt32(reader);
					uint clrHeaderOffset = RvaToFileOffset(clrHeaderRva, sectionCount, sectionTableOffset, reader);
					// Offset 32 in the CLI header holds the strong name signature RVA and size.
					SetPosition(fileStream, clrHeaderOffset + 32u);
					uint signatureRva = ReadUInt32(reader);
					uint signatureSize = ReadUInt32(reader);
					long signatureStart = RvaToFileOffset(signatureRva, sectionCount, sectionTableOffset, reader);
					long signatureEnd = signatureStart + signatureSize;

					SetPosition(fileStream, sectionDataStart);
					for (int section = 0; section < sectionCount; section++)
					{
						// Offset 16 of a 40-byte section header is SizeOfRawData, then
						// PointerToRawData.
						SetPosition(fileStream, sectionTableOffset + section * 40 + 16L);
						uint remaining = ReadUInt32(reader);
						uint rawDataPointer = ReadUInt32(reader);
						SetPosition(fileStream, rawDataPointer);

						// Example: raw data at 0x200 of size 0x1000, signature at 0x400 of size
						// 0x80. The first pass hashes 0x200 bytes, the second skips 0x80, and the
						// third hashes the remaining 0xD80.
						while (remaining > 0u)
						{
							long position = GetPosition(fileStream);
							if (signatureStart <= position)
							{
								if (position < signatureEnd)
								{
									uint skip = (uint)(signatureEnd - position);
									if (skip >= remaining)
									{
										// The signature covers the rest of this section, so
										// nothing is left to hash.
										break;
									}
									remaining -= skip;
									SetPosition(fileStream, GetPosition(fileStream) + skip);
									continue;
								}
							}
							else if (position < signatureEnd)
							{
								uint count = (uint)Min(signatureStart - position, remaining);
								HashStreamBytes(hashAlgorithm, fileStream, count, buffer);
								remaining -= count;
								continue;
							}

							HashStreamBytes(hashAlgorithm, fileStream, remaining, buffer);
							break;
						}
					}

					TransformFinalBlock(hashAlgorithm, new byte[0], 0, 0);
					SetPosition(fileStream, signatureStart);
					byte[] signature = ReadBytes(reader, (int)signatureSize);
					ReverseBytes(signature);
					tampered = !VerifyHash(rsaProvider, GetHash(hashAlgorithm), hashOid, signature);
				}
				catch
				{
					tampered = true;
				}
			}

			if (tampered)
			{
				// The message is the assembly's simple name followed by " is tampered."
				throw new Exception(Concat(GetSimpleName(GetAssemblyName(GetTypeFromHandle(typeof(IntegrityVerifier).TypeHandle).Assembly)), " is tampered."));
			}
		}
	}
}
