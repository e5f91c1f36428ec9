/*
 * Reads a memory-mapped archive laid out as an 8-byte key, an encoded header length, a deflated
 * header, a deflated payload, a run of deflated image blocks and then a run of pages. The
 * constructor parses these in file order and records where the image blocks begin, keeping the
 * mapping open. The decode methods later add up block lengths from that start to find one image
 * and inflate it on demand. Dispose and ReleaseResources release the pages and then close the
 * shared mapping, after which the decode methods have no file to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.IO.MemoryMappedFiles;
using Unity.Collections;
using UnityEngine;

public class TextureArchive : IDisposable {
	/// <summary>
	/// Compared with the first value of the decompressed header; a mismatch stops the constructor
	/// early.
	/// </summary>
	public const uint FileMagic = (uint)20210228;

	public MemoryMappedFile MappedFile;
	public EntryRecord Metadata;
	public byte[] Payload;
	public ulong[] ChunkSizes;
	public ulong[] PageLengths;
	public byte[] Buffer;
	public ArchivePage[] Pages;

	public uint StoredMagic;

	public ImageFlags Flags;

	/// <summary>
	/// Each entry is the byte length of one deflated image block, and the blocks are stored back to
	/// back, so an image's offset is imageDataStart plus the lengths of all blocks before it.
	/// </summary>
	public ulong[] PageOffsets;

	/// <summary>
	/// Index into PageOffsets, read from the header only when ALBUM_ART is set; otherwise it stays
	/// 0.
	/// </summary>
	public int AlbumArtIndex;
	public int BackgroundIndex;

	/// <summary>
	/// File offset just past the compressed payload, where the first image block begins.
	/// </summary>
	private uint imageDataStart;
	private int pageOffsetCount;

	/// <summary>
	/// Pages are released before the mapping because each was created over MappedFile; nulling both
	/// fields makes a second call do nothing.
	/// </summary>
	public void Dispose() {
		if (Pages != null) {
			for (int i = 0; i < Pages.Length; i++) {
				if (Pages[i] != null) {
					Pages[i].Release();
				}
			}
			Pages = null;
		}

		if (MappedFile != null) {
			MappedFile.Dispose();
			MappedFile = null;

			Debug.Log("Disposed of memorymapped file");
		}
	}

	public Texture2D DecodeTexture(ImageFlags requestedType) {
		// Every requested bit must be set, not just one; a requestedType of zero passes and
		// selects entry 0.
		if ((Flags & requestedType) == requestedType) {
			ulong offset = imageDataStart;
			ulong length = 0;
			int targetIndex = 0;
			// When both ALBUM_ART and BACKGROUND are requested, album art takes precedence.
			if ((requestedType & ImageFlags.ALBUM_ART) != 0) {
				targetIndex = AlbumArtIndex;
			} else if ((requestedType & ImageFlags.BACKGROUND) != 0) {
				targetIndex = BackgroundIndex;
			}

			// Example: with PageOffsets {100, 250} and targetIndex 1, the first pass adds 100 to
			// offset and the second breaks, giving offset imageDataStart+100 and length 250.
			for (int index = 0; index < pageOffsetCount; index++) {
				length = PageOffsets[index];
				if (index == targetIndex) {
					break;
				}
				offset += length;
			}

			using (MemoryMappedViewStream viewStream = MappedFile.CreateViewStream((long)offset, (long)length, MemoryMappedFileAccess.Read)) {
				using (MemoryStream output = new MemoryStream()) {
					using (DeflateStream deflate = new DeflateStream(viewStream, CompressionMode.Decompress, false)) {
						deflate.CopyTo(output);
					}
					return GlobalVariables.LoadTexture(output.ToArray(), false);
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Copies count bytes from position in the accessor's view into destination through a raw
	/// pointer, then advances position; destination must hold at least count bytes.
	/// </summary>
	public unsafe void ReadBytes(MemoryMappedViewAccessor accessor, byte[] destination, uint count, ref long position) {
		// Returning here also avoids indexing destination[0] on an empty array.
		if (count == 0) {
			return;
		}
		byte* basePointer = null;
		accessor.SafeMemoryMappedViewHandle.AcquirePointer(ref basePointer);
		Unsafe.CopyBlockUnaligned(ref destination[0], ref Unsafe.AsRef<byte>((void*)(basePointer + position)), count);
		accessor.SafeMemoryMappedViewHandle.ReleasePointer();
		position += (int)count;
	}

	/// <summary>
	/// Same lookup and inflation as DecodeTexture; only the second LoadTexture argument differs.
	/// </summary>
	public Texture2D ReadDeflatedTexture(ImageFlags requestedType) {
		if ((Flags & requestedType) == requestedType) {

		ulong offset      = imageDataStart;
		// Starts at 1 rather than 0, but the loop overwrites it whenever pageOffsetCount is
		// positive.
		ulong length            = 1;
		int targetIndex = 0;
		if ((requestedType & ImageFlags.ALBUM_ART) != 0) {
			targetIndex = AlbumArtIndex;
		} else if ((requestedType & ImageFlags.BACKGROUND) != 0) {
			targetIndex = BackgroundIndex;
		}
		for (int index = 0; index < pageOffsetCount; index++) {
			length            = PageOffsets[index];
			if (index == targetIndex) {
				break;
			}
			offset             += length;

		}

		using (MemoryMappedViewStream viewStream = MappedFile.CreateViewStream((long)offset, (long)length, MemoryMappedFileAccess.Read)) {
			using (MemoryStream output = new MemoryStream()) {
				using (DeflateStream deflate = new DeflateStream(viewStream, CompressionMode.Decompress, false)) {

					deflate.CopyTo(output);
				}

				return GlobalVariables.LoadTexture(output.ToArray(), true);
			}
		}

		}

		return null;
	}

	/// <summary>
	/// Same lookup and inflation as DecodeTexture, but the image is resized and its pixels written
	/// into the caller's array instead of becoming a texture.
	/// </summary>
	public void DecodeTextureInto(ImageFlags requestedType, NativeArray<Color32> pixels, int width = -1, int height = -1) {
		if ((Flags & requestedType) == requestedType) {

		ulong offset = imageDataStart;
		ulong length = 0;
		int targetIndex = 0;
		if ((requestedType & ImageFlags.ALBUM_ART) != 0) {
			targetIndex = AlbumArtIndex;
		} else if ((requestedType & ImageFlags.BACKGROUND) != 0) {
			targetIndex = BackgroundIndex;
		}

		for (int index = 0; index < pageOffsetCount; index++) {
			length = PageOffsets[index];
			if (index == targetIndex) {
				break;
			}
			offset += length;

		}

		using (MemoryMappedViewStream viewStream = MappedFile.CreateViewStream((long)offset, (long)length, MemoryMappedFileAccess.Read)) {
			using (MemoryStream output = new MemoryStream()) {
				using (DeflateStream deflate = new DeflateStream(viewStream, CompressionMode.Decompress, false)) {
					deflate.CopyTo(output);
				}
				using (SLImage image = new SLImage(output.ToArray())) {
					image.Resize(width, height);
					image.CopyPixelsTo(pixels);
				}
				return;
			}
		}

		}
	}

	/// <summary>
	/// True when any bit of flag is set, unlike the all-bits test in the decode methods; IsFlagSet
	/// behaves the same.
	/// </summary>
	public bool HasFlag(ImageFlags flag) {
		return (Flags & flag) != 0;
	}

	/// <summary>
	/// Same teardown as Dispose apart from the log message.
	/// </summary>
	public void ReleaseResources() {
		if (Pages != null) {
			for (int i = 0; i < Pages.Length; i++) {
				if (Pages[i] != null) {
					Pages[i].Release();
				}
			}
			Pages = null;
		}

		if (MappedFile != null) {
			MappedFile.Dispose();
			MappedFile = null;

			Debug.Log("");
		}
	}

	public bool HasAdditionalFlags(ImageFlags flag) {
		// Compares the masked value numerically, so it is true only when the overlapping bits form
		// a number greater than PLAYBACK_INFO.
		return (Flags & flag) > ImageFlags.PLAYBACK_INFO;
	}

	public TextureArchive(string filePath) {
		try {
			// The file stream is handed to the mapping with leaveOpen false, so disposing
			// MappedFile also closes the file.
			MappedFile = MemoryMappedFile.CreateFromFile(File.OpenRead(filePath), null, 0, MemoryMappedFileAccess.Read, HandleInheritability.None, false);
			using (MemoryMappedViewAccessor accessor = MappedFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read)) {
				long position = 0;
				// The first eight bytes, byte-reversed, form the key that decodes the next eight
				// bytes into the compressed header length.
				ulong key = (ByteArrayExtensions.ReverseBytes64(accessor.ReadUInt64(position)));
				position += Unsafe.SizeOf<ulong>();
				ulong headerLength = (KeyDecoder.Decode(accessor.ReadUInt64(position), key));
				position += Unsafe.SizeOf<ulong>();

				Metadata = new EntryRecord();

				byte[] header = new byte[headerLength];
				ReadBytes(accessor, header, (uint)headerLength, ref position);
				header = DeflateHelper.Decompress(header);

				int headerPosition = 0;

				StoredMagic = ByteArrayExtensions.ReadUInt32(header, ref headerPosition);
				// Returns with the mapping open and every later field left at its default.
				if (StoredMagic != FileMagic) {
					return;
				}

				Metadata.Read(header, ref headerPosition);

				long dataLength = ByteArrayExtensions.ReadInt64(header, ref headerPosition);
				int pageCount = ByteArrayExtensions.ReadInt32(header, ref headerPosition);

				Flags = (ImageFlags)ByteArrayExtensions.ReadByte(header, ref headerPosition);
				pageOffsetCount = ByteArrayExtensions.ReadInt32(header, ref headerPosition);
				// Each index is present in the header only when its flag is set, so the read order
				// depends on Flags.
				if ((Flags & ImageFlags.ALBUM_ART) != 0) {
					AlbumArtIndex = ByteArrayExtensions.ReadInt32(header, ref headerPosition);
				}

				if ((Flags & ImageFlags.BACKGROUND) != 0) {
					BackgroundIndex = ByteArrayExtensions.ReadInt32(header, ref headerPosition);
				}
				PageOffsets = new ulong[pageOffsetCount];
				if (pageOffsetCount > 0) {
					ByteArrayExtensions.CopyArrayAdvance<ulong>(header, ref headerPosition, PageOffsets, (uint)pageOffsetCount);
				}
				ChunkSizes = new ulong[pageCount];
				ByteArrayExtensions.CopyArrayAdvance<ulong>(header, ref headerPosition, ChunkSizes, (uint)pageCount);

				PageLengths = new ulong[pageCount];
				ByteArrayExtensions.CopyArrayAdvance<ulong>(header, ref headerPosition, PageLengths, (uint)pageCount);

				Payload = new byte[dataLength];
				ReadBytes(accessor, Payload, (uint)dataLength, ref position);

				Payload = DeflateHelper.Decompress(Payload);


				imageDataStart = (uint)position;

				// Skips every image block so that the first page starts directly after the last
				// one.
				for (int index = 0; index < pageOffsetCount; index++) {
					position             += (long)PageOffsets[index];
				}

				Pages = new MappedPage[pageCount];
				for(int index = 0; index < pageCount; index++) {
					ulong pageLength = PageLengths[index];
					// Pages follow one another using the lengths in PageLengths; checked
					// arithmetic throws OverflowException if a length or the running position
					// overflows a long.
					Pages[index] = MappedPage.Create(MappedFile, position, checked((long)pageLength), true);
					Pages[index].StemIndex = index;
					position = checked(position + (long)pageLength);
				}
			}
		} catch (Exception) {
			// Any failure releases the pages created so far and the mapping before the exception
			// is rethrown.
			Dispose();

			throw;
		}
	}

	public bool IsFlagSet(ImageFlags flag) {
		return ((Flags & flag) != 0);
	}
}
