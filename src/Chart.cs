/*
 * Parses the text of a .chart file into song metadata, a tempo map, time signatures, song sections
 * and text events. Each instrument section goes to one of the ChartParser objects created in
 * advance for every instrument and difficulty. Both data constructors run the parameterless
 * constructor first, which seeds a 120 BPM event and a 4/4 signature at tick 0. ParseChartFile
 * then walks the whole text, dispatches each bracketed section by name and resumes at the offset
 * that section's parser returns. Any exception during parsing is logged and clears LoadSucceeded
 * rather than escaping. BPM and time-signature times are computed at insertion from the events
 * already stored, so the order in which sections and entries arrive matters.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

public class Chart {
	public int Difficulty;
	public float SongOffset;
	public float PreviewStart;
	public float PreviewEnd;

	/// <summary>
	/// Flat table of InstrumentCount × DifficultyCount parsers, indexed as instrument *
	/// DifficultyCount + difficulty; for example Bass (2) on Hard (1) is slot 2 * 4 + 1 = 9.
	/// </summary>
	private ChartParser[] InstrumentChartsByType;

	/// <summary>
	/// Name of the capture group in EVENT_TEXT_PATTERN that holds the quoted event text.
	/// </summary>
	private const string SECTION_EVENT = "event";
	private const char EVENT_PREFIX = 'E';
	/// <summary>
	/// Takes the text between double quotes only where the closing quote is followed by optional
	/// spaces, tabs or form feeds and then a line break, so a quote inside the text does not end it
	/// unless it sits at the end of the line.
	/// </summary>
	private const string EVENT_TEXT_PATTERN = @"(""(?<event>[^\n]*)""(?=[\t\f ]*\r?\n))";

	/// <summary>
	/// Header keys, looked up in the dictionary of parsed Song entries with the dictionary's
	/// default case-sensitive string comparison.
	/// </summary>
	private const string SONG_NAME = "Name";
	private const string ARTIST = "Artist";
	private const string CHARTER = "Charter";
	private const string OFFSET = "Offset";
	private const string RESOLUTION = "Resolution";
	private const string PLAYER_TWO = "Player2";
	private const string DIFFICULTY = "Difficulty";
	private const string PREVIEW_START_TIME = "PreviewStart";
	private const string PREVIEW_END_TIME = "PreviewEnd";
	private const string GENRE = "Genre";
	private const string YEAR = "Year";
	private const string MEDIATYPE = "MediaType";

	private const string KEY_GROUP = "key";
	private const string STRING_GROUP = "string";
	private const string INT_GROUP = "int";
	private const string FLOAT_GROUP = "float";
	private const string ENUM_GROUP = "enum";

	/// <summary>
	/// HeaderTrackRegex joins these as key = value and tries the value alternatives in the order
	/// int, float, enum, string, so the first one that matches decides the stored type.
	/// </summary>
	private const string KEY_PATTERN = @"\s*(?<key>\w{1,64})";
	private const string STRING_PATTERN = @"""?(?<string>[^""\n]{0,512})""?";
	/// <summary>
	/// An integer matches only when whitespace follows it, so "0.5" is not taken as 0 and falls
	/// through to the float pattern.
	/// </summary>
	private const string INT_PATTERN = @"(?<int>[-]?\d{1,20}(?=\s))";
	private const string EXPONENT_PATTERN = @"(e\d{1,3})?";
	/// <summary>
	/// Either digits with a required decimal point (leading digits optional, as in ".5") or digits
	/// with an optional fraction, each with an optional lowercase exponent of one to three unsigned
	/// digits.
	/// </summary>
	private const string FLOAT_PATTERN = @"(?<float>[+-]?\d{0,14}(\.\d{0,20})" + EXPONENT_PATTERN + @"|[+-]?\d{1,14}(\.\d{0,20})?" + EXPONENT_PATTERN + ")";
	private const string ENUM_PATTERN = @"(?<enum>\w{1,64})";

	/// <summary>
	/// Capture group names used in SyncTrackRegex for the anchor, tempo and time-signature values.
	/// </summary>
	private const string ANCHOR_GROUP = "ayaya";
	private const string BPM_GROUP = "bpm";
	private const string TS_NUM_GROUP = "ts_num";
	private const string TS_DEN_GROUP = "ts_den";

	/// <summary>
	/// Prefixes passed to EventNameFormatter to build the eventtype patterns for the sync track.
	/// </summary>
	private const string TS_PREFIX = "TS";
	private const char BPM_PREFIX = 'B';
	private const char ANCHOR_PREFIX = 'A';

	/// <summary>
	/// Splits a track name into difficulty and instrument by testing single characters instead of
	/// comparing whole strings. The first letters choose the difficulty and how many characters it
	/// spans, and characters at fixed distances after that choose the instrument. Trace of
	/// "ExpertDoubleBass": 'E' and 'x' give Expert and offset 6, name[6] is 'D', name[7] is 'o' and
	/// name[12] is 'B', so the result is Bass. Any unrecognised character calls ThrowUnexpected,
	/// and a name too short for the positions read throws from the string indexer.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static (Difficulty2, Instrument2) GetInstrumentPart(string name) {
		int offset;
		Difficulty2 diff;
		Instrument2 instrument;

		switch (name[0]) {
			case 'E': {
					switch (name[1]) {
						case 'a': // Easy
							offset = "Easy".Length;
							diff = Difficulty2.Easy;
							break;
						case 'x': // Expert
							offset = "Expert".Length;
							diff = Difficulty2.Expert;
							break;
						default:
							ThrowUnexpected();
							return default;
					}
					break;
				}
			case 'M':
				offset = "Medium".Length;
				diff = Difficulty2.Medium;
				break;
			case 'H':
				offset = "Hard".Length;
				diff = Difficulty2.Hard;
				break;

			case 'P': // PART bass etc.
				// A leading 'P' counts as Expert; the instrument letter is read right after the
				// four prefix characters, skipping one space if one is there.
				offset = "PART".Length + (name["PART".Length] == ' ' ? 1 : 0);
				diff = Difficulty2.Expert;
				break;

			default:
				ThrowUnexpected();
				return default;
		}

		char postfix = name[offset];

		switch (postfix) {
			case 'N':
				instrument = Instrument2.None;
				break;
			case 'C':
				instrument = Instrument2.Crowd;
				break;
			case 'V':
				instrument = Instrument2.Vocals;
				break;
			case 'S':
				// Only the first letter is tested here; the length test rejects names with more
				// than six characters after the difficulty, so "ExpertSingle" (12 ≤ 6 + 6) passes.
				if (name.Length <= offset + "Guitar".Length) {
					instrument = Instrument2.Guitar;
				} else {
					ThrowUnexpected();
					return default;
				}
				break;
			case 'K':
				if (name.Length <= offset + "Keyboard".Length) {
					instrument = Instrument2.Keys;
				} else {
					ThrowUnexpected();
					return default;
				}
				break;
			case 'D': {
					// The second letter tells 'o' names from 'r' (Drums); for 'o' names the letter
					// six places after the difficulty picks the variant, as the 'B' of
					// "DoubleBass" does.
					switch (name[offset + 1]) {
						case 'o': {
								switch (name[offset + 6]) {
									case 'G':
										instrument = Instrument2.GuitarCoop;
										break;
									case 'B':
										instrument = Instrument2.Bass;
										break;
									case 'R':
										instrument = Instrument2.Rhythm;
										break;
									default:
										ThrowUnexpected();
										return default;
								}
								break;
							}
						case 'r':
							instrument = Instrument2.Drums;
							break;
						default:
							ThrowUnexpected();
							return default;
					}
					break;
				}
			case 'G': {
					// Reads three places past the difficulty, so for "ExpertGHLGuitar" it reads
					// the 'G' at index 9.
					switch (name[offset + 3]) {
						case 'G':
							instrument = Instrument2.GHLGuitar;
							break;
						case 'B':
							instrument = Instrument2.GHLBass;
							break;
						case 'R':
							instrument = Instrument2.GHLRhythm;
							break;
						case 'C':
							instrument = Instrument2.GHLGuitarCoop;
							break;
						default:
							ThrowUnexpected();
							return default;
					}
					break;
				}
			default:
				ThrowUnexpected();
				return default;
		}
		return (diff, instrument);
	}

	/// <summary>
	/// Converts seconds to a tick. Negative times clamp to 0, and the scan keeps the last BPM event
	/// whose Time is strictly before the requested time, or the first event if none is. The
	/// remaining seconds are then turned into ticks at that tempo, which is stored in thousandths
	/// of a BPM. With the seed 120 BPM at tick 0 and Resolution 192, 1.5 s gives 1.5 * 120 / 60 *
	/// 192 = 576.
	/// </summary>
	public uint GetTickAtTime(float time, bool hitWindow = true) {
		if (time < 0) {
			time = 0;
		}
		// Index 0 always exists because the constructor seeds a tempo event, and the early break
		// relies on BpmEvents being in time order.
		BpmEvent latest = BpmEvents[0];
		foreach (BpmEvent bpm in BpmEvents) {
			if (bpm.Time >= time) {
				break;
			}
			latest = bpm;
		}

		return latest.Tick + SecondsToTicks(latest.Time, time, Resolution, (float)latest.Bpm / 1000);
	}

	/// <summary>
	/// Parsing failures do not throw here; callers check LoadSucceeded. LoadComplete runs even
	/// after a failed parse. With mirror set, BeatMap.Build is skipped and the BeatMap stays as its
	/// field initializer created it.
	/// </summary>
	public Chart(byte[] data, bool mirror = false) : this() {
		if (data == null || data.Length == 0) {
			throw new Exception("Tried to load chart with no data!");
		}

		Events = new List<ChartEvent>();
		loadChart(data);
		LoadComplete();

		if (!mirror) {
			BeatMap.Build(this);
		}
	}

	/// <summary>
	/// filePath names a folder, and the chart is read from notes.chart inside it. A missing file
	/// throws FileNotFoundException before any parsing; after that the steps match the byte-array
	/// constructor.
	/// </summary>
	public Chart(string filePath, bool mirror = false) : this() {
		filePath = Path.Combine(filePath, "notes.chart");

		Events = new List<ChartEvent>();

		if (!File.Exists(filePath)) {
			throw new FileNotFoundException("The chart file was not found", filePath);
		}

		if (Path.GetExtension(filePath) != ".chart") {
			throw new Exception("Bad file type");
		}

		byte[] data = ChartFile.ReadBytes(filePath);
		loadChart(data);
		LoadComplete();

		if (!mirror) {
			BeatMap.Build(this);
		}
	}

	/// <summary>
	/// Raises the LexerException used by GetInstrumentPart. Like the other Throw helpers it is kept
	/// out of line, so the throw code is not copied into its callers.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowUnexpected() {
		throw new LexerException();
	}

	/// <summary>
	/// Reads the whole stream into one string and walks it with an index. Whitespace is skipped,
	/// '[' starts a section name that runs to the next ']', and only whitespace may come between
	/// that and the '{'. After the '{' and any following whitespace, ParseTrackSection consumes the
	/// body and returns the index just past its '}'. Any other character at the top level is a lex
	/// error. Practice sections are added only after every section has parsed.
	/// </summary>
	private void ParseChartFile(StreamReader chartStream) {
		try {
			string file = chartStream.ReadToEnd();

			string sectionName = null;
			int sbegin = -1, slen = -1;

			for (int offset = 0; offset < file.Length;) {
				switch (file[offset]) {
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						offset++;
						break;

					case '[':
						offset++;
						sbegin = offset;
						slen = 0;
						// If the ']' is missing, the index runs past the end of the string; the
						// IndexOutOfRangeException that follows is caught below like any other
						// failure.
						while (file[offset] != ']') {
							++offset;
							++slen;
						}

						sectionName = file.Substring(sbegin, slen);
						++offset;

						bool opened = false;
						while (!opened) {
							switch (file[offset]) {
								case '\t':
								case '\n':
								case '\r':
								case ' ':
									++offset;
									break;
								case '{':
									opened = true;
									break;
								default:
									ThrowLexError(this, file, offset);
									return;
							}
						}
						++offset;

						while (file[offset] == '\t' || file[offset] == '\n' || file[offset] == '\r' || file[offset] == ' ') {
							++offset;
						}

						offset = ParseTrackSection(sectionName, file, offset);
						break;

					default:
						ThrowLexError(this, file, offset);
						return;
				}
			}

			AddPracticeSections();
		} catch (Exception e) {
			Debug.LogException(e);
			LoadSucceeded = false;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowSyncTrackLexError(Chart owner, string data, int offset, string innerException = null) {
		throw new LexerException(BuildLexErrorMessage(owner, data, offset, "while lexing the sync track", innerException));
	}

	/// <summary>
	/// Same message layout as BuildLexErrorMessage, with the stage word "Parsing".
	/// </summary>
	internal static string BuildParseErrorMessage(Chart owner, string data, int offset, string msg = null, string innerException = null) {
		return BuildExceptionMessage(owner, data, offset, "Parsing", msg, innerException);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowTrackSectionLexError(Chart owner, string data, int offset, string innerException = null) {
		throw new LexerException(BuildLexErrorMessage(owner, data, offset, "while lexing a track section", innerException));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowTrackSectionParseError(Chart owner, string data, int offset, string innerException = null) {
		throw new ParserException(BuildParseErrorMessage(owner, data, offset, "while parsing a track section", innerException));
	}

	/// <summary>
	/// Both counts are the number of names in each enum: 4 difficulties and 15 instruments, which
	/// gives 60 parser slots.
	/// </summary>
	private static readonly int DifficultyCount = Enum.GetNames(typeof(Difficulty2)).Length;
	private static readonly int InstrumentCount = Enum.GetNames(typeof(Instrument2)).Length;

	private static string EventPattern = EventNameFormatter.FormatEventName(EVENT_PREFIX, "eventtype");

	/// <summary>
	/// \G pins each match to the given offset, so an entry that does not parse fails instead of the
	/// regex skipping ahead to a later match. ExplicitCapture keeps only the named groups.
	/// </summary>
	private static readonly Regex EventTrackRegex = new Regex(@"\G\s*(?<offset>\d+) = (" + EventPattern + @"\s+" + EVENT_TEXT_PATTERN + ")", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

	/// <summary>
	/// Matches one "key = value" line of the Song section at the current offset, using the
	/// alternatives built from the patterns above.
	/// </summary>
	private static readonly Regex HeaderTrackRegex = new Regex(@"\G" + KEY_PATTERN + " = (" + INT_PATTERN + "|" + FLOAT_PATTERN + "|" + ENUM_PATTERN + "|" + STRING_PATTERN + ")", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

	private static readonly string TsEventPattern = EventNameFormatter.FormatEventName(TS_PREFIX, "eventtype");
	private static readonly string BpmEventPattern = EventNameFormatter.FormatEventName(BPM_PREFIX, "eventtype");
	private static readonly string AnchorEventPattern = EventNameFormatter.FormatEventName(ANCHOR_PREFIX, "eventtype");

	/// <summary>
	/// Matches one sync entry: a tick offset, then a time signature with a numerator and an
	/// optional one-digit denominator exponent, a tempo value, or an anchor value.
	/// </summary>
	private static readonly Regex SyncTrackRegex = new Regex(@"\G\s*(?<offset>\d+) = (" + TsEventPattern + " (?<" + TS_NUM_GROUP + @">\d+)( (?<" + TS_DEN_GROUP + @">\d))?|" + BpmEventPattern + " (?<" + BPM_GROUP + @">\d+)|" + AnchorEventPattern + " (?<" + ANCHOR_GROUP + @">\d+))", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

	/// <summary>
	/// Ticks divided by resolution give beats, and beats times 60 / bpm give seconds; 384 ticks at
	/// resolution 192 and 120 BPM are 2 beats, or 1 s. endTick must not be below startTick, because
	/// the uint difference would wrap.
	/// </summary>
	public static float TicksToSeconds(uint startTick, uint endTick, float resolution, float bpm) {
		return (float)(endTick - startTick) / resolution * 60f / bpm;
	}

	/// <summary>
	/// Appends without sorting or checking for duplicates, so sections keep the order in which they
	/// are added.
	/// </summary>
	public void AddSection(SongSection section) {
		section.Owner = this;
		Sections.Add(section);
	}

	public string SongName = string.Empty;
	public string Artist = string.Empty;
	public string Charter = string.Empty;
	/// <summary>
	/// Stays "Bass" when the header has no Player2 key or its value is not one of Player2Options.
	/// </summary>
	public string Player2 = "Bass";
	/// <summary>
	/// Ticks per beat used by every tick/second conversion. The header value is scaled by the song
	/// speed setting here, while ResolutionInt keeps the unscaled number.
	/// </summary>
	public float Resolution = 192f;
	public float ResolutionInt = 192f;
	public string Genre = "rock";
	public string MediaType = "cd";
	public string Year = string.Empty;
	/// <summary>
	/// Cleared by ParseChartFile when any exception escapes parsing.
	/// </summary>
	public bool LoadSucceeded = true;

	private BeatMap _beatMap = new BeatMap();

	public readonly string[] Player2Options = { "Bass", "Rhythm" };

	/// <summary>
	/// Seeds the state every chart needs before parsing. The BPM event comes first so that
	/// AddTimeSignature can time the 4/4 signature through GetTimeAtTick. Every slot then gets a
	/// ChartParser, so GetTrack does not return null for an index in range. File entries at tick 0
	/// replace both seeds, because the Add methods overwrite an entry at the same tick.
	/// </summary>
	public Chart() {
		Sections = new List<SongSection>();
		BpmEvents = new List<BpmEvent>();
		TimeSignatures = new List<RhythmEvent>();
		EndEvent = null;

		// 120000 is 120 BPM in thousandths.
		AddBpmEvent(new BpmEvent(0, 120000));
		AddTimeSignature(new RhythmEvent(0, 4, 4));

		InstrumentChartsByType = new ChartParser[
			InstrumentCount * DifficultyCount
		];

		// Loop through them all
		for (int j = 0; j < InstrumentCount; j++) {
			for (int i = 0; i < DifficultyCount; i++) {
				InstrumentChartsByType[j * DifficultyCount + i] =
					new ChartParser(this, (Instrument2) j, (Difficulty2) i);
			}
		}
	}

	public BeatMap BeatMap => _beatMap;

	/// <summary>
	/// Reads Events entries up to the closing '}' and returns the index just past it. Each entry
	/// must match EventTrackRegex at the current offset, and tick offsets must not decrease, though
	/// equal ticks are allowed. The quoted text decides the effect: "section Verse_1" adds a
	/// section named "Verse 1", phrase and lyric entries go to Events, and "end" and "coda" set the
	/// markers; any other text is ignored.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private int ParseEventTrackEntries(string data, int offset) {
		uint lastEvent = 0;
		while (true) {
			switch (data[offset]) {
				case '\t':
				case '\n':
				case '\r':
				case ' ':
				case '{':
					++offset;
					continue;

				case '}':
					return offset + 1;
			}

			Match matchResult = EventTrackRegex.Match(data, offset);
			if (!matchResult.Success) {
				break;
			}

			uint time = uint.Parse(matchResult.Groups["offset"].Value);
			if (time < lastEvent) {
				ThrowEventsParseError(this, data, offset, string.Format("The event track event occuring at offset {0} is out of order. It comes after the event at {1} which is illegal.", time, lastEvent));
			}
			lastEvent = time;

			string eventText = matchResult.Groups[SECTION_EVENT].Value;
			// These tests use StartsWith, so longer texts beginning with phrase_start or
			// phrase_end also count as phrase markers.
			if (eventText.StartsWith("section ")) {
				string name = eventText.Substring("section ".Length);
				AddSection(new SongSection(name.Replace('_', ' '), time));
			} else if (eventText.StartsWith("phrase_start")) {
				Events.Add(new ChartEvent(ChartEvent.EventType.PhraseStart, time, string.Empty));
			} else if (eventText.StartsWith("phrase_end")) {
				Events.Add(new ChartEvent(ChartEvent.EventType.PhraseEnd, time, string.Empty));
			} else if (eventText.StartsWith("lyric ")) {
				string text = eventText.Substring("lyric ".Length);
				Events.Add(new ChartEvent(ChartEvent.EventType.LyricText, time, text));
			} else if (eventText == "end") {
				// SetEndEvent keeps only the first end marker, while each later coda replaces the
				// previous CodaEvent.
				SetEndEvent(time);
			} else if (eventText == "coda") {
				CodaEvent = new CodaMarker(time, "coda");
			}

			offset += matchResult.Length;
		}

		// Reached only when an entry fails to match; the helper always throws, so the return value
		// is never used.
		ThrowEventsLexError(this, data, offset);
		return 0;
	}

	/// <summary>
	/// Same loop as the events track, applied to the SyncTrack section. Entries must be in
	/// nondecreasing tick order, and each one is added in turn, so every BPM event's time is
	/// computed from the one before it. Times use the Resolution in effect when this section is
	/// parsed, so a Song section that appears later does not retime them.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private int ParseSyncTrackEntries(string data, int offset) {
		uint lastEvent = 0;
		while (true) {
			switch (data[offset]) {
				case '\t':
				case '\n':
				case '\r':
				case ' ':
				case '{':
					++offset;
					continue;

				case '}':
					return offset + 1;
			}

			Match matchResult = SyncTrackRegex.Match(data, offset);
			if (!matchResult.Success) {
				break;
			}

			uint time = uint.Parse(matchResult.Groups["offset"].Value);
			if (time < lastEvent) {
				ThrowSyncParseError(this, data, offset, string.Format("The sync event occuring at offset {0} is out of order. It comes after the sync event at {1} which is illegal.", time, lastEvent));
			}
			lastEvent = time;

			char eventType = matchResult.Groups["eventtype"].Value[0];
			// The offset moves past the entry before the switch, so a lex error from the default
			// case reports the position after the entry.
			offset += matchResult.Length;

			switch (eventType) {
				case 'T': {
						uint tsNum = uint.Parse(matchResult.Groups[TS_NUM_GROUP].Value);
						Group tsDenGroup = matchResult.Groups[TS_DEN_GROUP];
						uint tsDen;
						if (tsDenGroup.Success) {
							// The denominator is written as a power of two: "TS 6 3" means 6 / (1
							// << 3) = 6/8.
							tsDen = 1u << byte.Parse(tsDenGroup.Value);
						} else {
							// Default denominator is 4
							tsDen = 4;
						}

						AddTimeSignature(new RhythmEvent(time, tsNum, tsDen));
						break;
					}
				case 'B': {
						// Tempo stays in thousandths of a BPM; 140000 means 140 BPM.
						uint bpm = uint.Parse(matchResult.Groups[BPM_GROUP].Value);
						AddBpmEvent(new BpmEvent(time, bpm));
						break;
					}
				case 'A':
					// Anchors are not used.
					break;
				default:
					ThrowSyncTrackLexError(this, data, offset);
					return 0;
			}
		}

		ThrowSyncTrackLexError(this, data, offset);
		return 0;
	}

	public bool IsFinalized { get; private set; }

	public List<ChartEvent> Events { get; private set; } = new List<ChartEvent>();

	/// <summary>
	/// Collects every key = value line of the Song section into a dictionary, typed by the regex
	/// alternative that matched, and then copies known keys into fields through TryGetValueAs with
	/// the type shown next to each. A repeated key keeps its last value, and unknown keys are read
	/// and then dropped. A line the regex cannot match raises a header lex error.
	/// </summary>
	private int ParseHeaderTrackEntries(string data, int offset) {
		var props = new Dictionary<string, object>();

		while (data[offset] != '}') {
			switch (data[offset]) {
				case '\t':
				case '\n':
				case '\r':
				case ' ':
				case '{':
					++offset;
					continue;
			}

			Match matchResult = HeaderTrackRegex.Match(data, offset);
			if (!matchResult.Success) {
				ThrowHeaderLexError(this, data, offset);
				return 0;
			}

			string key = matchResult.Groups[KEY_GROUP].Value;
			object val;

			// The string group can only succeed when int, float and enum all failed, because the
			// alternation stops at the first match. An unquoted word such as rock is therefore
			// captured as an enum and still stored as a string.
			if (matchResult.Groups[STRING_GROUP].Success) {
				// The data is a string.
				val = matchResult.Groups[STRING_GROUP].Value;
			} else if (matchResult.Groups[INT_GROUP].Success) {
				// The data is an int.
				val = int.Parse(matchResult.Groups[INT_GROUP].Value, CultureInfo.InvariantCulture);
			} else if (matchResult.Groups[FLOAT_GROUP].Success) {
				// The data is a float.
				val = float.Parse(matchResult.Groups[FLOAT_GROUP].Value, CultureInfo.InvariantCulture);
			} else if (matchResult.Groups[ENUM_GROUP].Success) {
				// The data is an enum.
				val = matchResult.Groups[ENUM_GROUP].Value;
			} else {
				ThrowHeaderLexError(this, data, offset);
				return 0;
			}

			props[key] = val;
			offset += matchResult.Length;
		}

		if (DictionaryHelpers.TryGetValueAs<string>(props, SONG_NAME, out string name)) {
			SongName = name;
		}

		if (DictionaryHelpers.TryGetValueAs<string>(props, ARTIST, out string artist)) {
			Artist = artist;
		}

		if (DictionaryHelpers.TryGetValueAs<string>(props, CHARTER, out string charter)) {
			Charter = charter;
		}

		if (DictionaryHelpers.TryGetValueAs<float>(props, OFFSET, out float songOffset)) {
			SongOffset = songOffset;
		}

		if (DictionaryHelpers.TryGetValueAs<int>(props, RESOLUTION, out int resolution)) {
			// Example: Resolution 192 with a GetFloatPercent of 1.5 gives 288 here, while
			// ResolutionInt stays 192.
			Resolution = resolution * SettingsController.SongSpeedSetting.GetFloatPercent;
			ResolutionInt = resolution;
		}

		if (DictionaryHelpers.TryGetValueAs<string>(props, PLAYER_TWO, out string p2)) {
			// The comparison ignores case, so "rhythm" is stored as "Rhythm".
			string match = Array.Find(Player2Options, instr => string.Equals(instr, p2, StringComparison.InvariantCultureIgnoreCase));
			if (match != null) {
				Player2 = match;
			}
		}

		if (DictionaryHelpers.TryGetValueAs<int>(props, DIFFICULTY, out int difficulty)) {
			Difficulty = difficulty;
		}

		if (DictionaryHelpers.TryGetValueAs<float>(props, PREVIEW_START_TIME, out float previewStart)) {
			PreviewStart = previewStart;
		}

		if (DictionaryHelpers.TryGetValueAs<float>(props, PREVIEW_END_TIME, out float previewEnd)) {
			PreviewEnd = previewEnd;
		}

		if (DictionaryHelpers.TryGetValueAs<string>(props, GENRE, out string genre)) {
			Genre = genre;
		}

		if (DictionaryHelpers.TryGetValueAs<string>(props, MEDIATYPE, out string mediaType)) {
			MediaType = mediaType;
		}

		if (DictionaryHelpers.TryGetValueAs<string>(props, YEAR, out string year)) {
			// Keeps only the digits that follow a comma when there are any, so ", 42" becomes
			// "42"; any other value is kept whole.
			var m = Regex.Match(year, @"\s*,\s*(\d+)");
			Year = m.Success ? m.Groups[1].Value : year;
		}

		return offset + 1;
	}

	/// <summary>
	/// True only when an end marker exists and lies before GetLastTick, which already adds one
	/// Resolution of padding after the last note.
	/// </summary>
	public bool HasValidEnd() {
		return EndEvent != null && EndEvent.Tick < GetLastTick();
	}

	/// <summary>
	/// Maps the section name to a parser slot and lets that ChartParser consume the body. A name
	/// that GetInstrumentPart rejects with a ParserException is skipped with skipInstrumentTrack
	/// instead of failing the load. So are Vocals, Crowd and None tracks (values 7 to 9), and any
	/// second section for a slot that already holds text events, notes or star power.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private int ParseInstrumentTrackEntries(string data, int offset, string trackName) {
		Difficulty2 difficulty; Instrument2 instrument;
		try {
			(difficulty, instrument) = GetInstrumentPart(trackName);
		} catch (ParserException) {
			Debug.LogWarning("Found unexpected track name \"" + trackName + "\"");
			return skipInstrumentTrack(data, offset);
		}

		// Vocals, crowd and empty tracks are skipped.
		if (instrument >= Instrument2.Vocals && instrument <= Instrument2.None) {
			return skipInstrumentTrack(data, offset);
		}

		ChartParser track = GetTrack(instrument, difficulty);
		// A track that already holds data is a duplicate.
		if (track.TextEvents.Any() || track.Notes.Any() || track.StarPowerPhrases.Any()) {
			Debug.LogWarning("Found duplicate instrument type for \"" + trackName + "\"");
			return skipInstrumentTrack(data, offset);
		}

		return track.ParseTrack(data, offset, instrument);
	}

	public List<SongSection> Sections { get; private set; }

	public EndMarker EndEvent { get; private set; }

	/// <summary>
	/// Dispatches a track section by its name:
	/// - Song data
	/// - The SyncTrack (BPMs and TS)
	/// - The events track
	/// - Any other name is an instrument track
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private int ParseTrackSection(string trackName, string data, int offset) {
		switch (trackName) {
			case "Song":
				return ParseHeaderTrackEntries(data, offset);
			case "SyncTrack":
				return ParseSyncTrackEntries(data, offset);
			case "Events":
				return ParseEventTrackEntries(data, offset);
			default:
				return ParseInstrumentTrackEntries(data, offset, trackName);
		}
	}

	/// <summary>
	/// Moves to the first '}' at or after offset and returns the index after it, without looking at
	/// the body.
	/// </summary>
	private int skipInstrumentTrack(string data, int offset) {
		for (; data[offset] != '}'; ++offset) { }
		return offset + 1;
	}

	/// <summary>
	/// Example: GHLBass (6) on Medium (2) reads slot 6 * 4 + 2 = 26.
	/// </summary>
	public ChartParser GetTrack(Instrument2 instrument, Difficulty2 difficulty) {
		return InstrumentChartsByType[(int) instrument * DifficultyCount + (int) difficulty];
	}

	/// <summary>
	/// Runs only when the events track defined no sections, and builds ten sections at tenths of
	/// GetLastTick. With a last tick of 10000, i = 3 gives "30% - 40%" at tick 3000, and i = 9
	/// gives "90% - 100%" at 9000.
	/// </summary>
	public void AddPracticeSections() {
		if (Sections.Count > 0) {
			return;
		}

		uint lastTick = GetLastTick();
		AddSection(new SongSection("0% - 10%", 0));
		for (int i = 1; i < 10; i++) {
			AddSection(new SongSection(string.Format("{0}0% - {1}0%", i, i + 1), (uint)(i / 10f * lastTick)));
		}
	}

	internal static string BuildExceptionMessage(Chart owner, string data, int offset, string stage, string msg = null, string innerException = null) {
		string msgExt = msg != null ? " " + msg : "";
		string innerExt = innerException != null ? " " + innerException : "";
		return string.Format("{0} Exception Encountered in \"{1}\" on line {2}{3}.{4}", stage, owner.SongName ?? "<unknown>", LineNumbers.GetLineNumber(data, offset), msgExt, innerExt);
	}

	public List<RhythmEvent> TimeSignatures { get; private set; }

	/// <summary>
	/// Trusts the index returned by IndexRangeFinder only if that signature starts at or before
	/// tick, and otherwise falls back to the one before it. With no usable index it returns the
	/// first signature, which the constructor guarantees exists.
	/// </summary>
	public RhythmEvent GetTimeSignatureAt(uint tick) {
		int index = IndexRangeFinder.FindLastIndexAtOrBefore<RhythmEvent>(tick, TimeSignatures);
		if (index != -1) {
			if (TimeSignatures[index].Tick <= tick) {
				return TimeSignatures[index];
			}
			if (index > 0) {
				return TimeSignatures[index - 1];
			}
		}
		return TimeSignatures[0];
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowHeaderLexError(Chart owner, string data, int offset, string innerException = null) {
		throw new LexerException(BuildLexErrorMessage(owner, data, offset, "while lexing the header section", innerException));
	}

	public List<BpmEvent> BpmEvents { get; private set; }

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowEventsLexError(Chart owner, string data, int offset, string innerException = null) {
		throw new LexerException(BuildLexErrorMessage(owner, data, offset, "while lexing the events track", innerException));
	}

	internal static string BuildLexErrorMessage(Chart owner, string data, int offset, string msg = null, string innerException = null) {
		return BuildExceptionMessage(owner, data, offset, "Lexing", msg, innerException);
	}

	/// <summary>
	/// Latest tick over all 60 tracks plus one beat of padding: a last note at 10000 with
	/// Resolution 192 gives 10192, and a scaled Resolution such as 288 adds 288.
	/// </summary>
	public uint GetLastTick() {
		uint max = 0;
		foreach (ChartParser track in InstrumentChartsByType) {
			uint lastTick = track.GetLastTick();
			if (lastTick > max) {
				max = lastTick;
			}
		}
		return max + (uint)Resolution;
	}

	/// <summary>
	/// Same computation as GetTickAtTime.
	/// </summary>
	public uint GetTickAtSeconds(float time, bool hitWindow = true) {
		if (time < 0) {
			time = 0;
		}
		BpmEvent latest = BpmEvents[0];
		foreach (BpmEvent bpm in BpmEvents) {
			if (bpm.Time >= time) {
				break;
			}
			latest = bpm;
		}

		return latest.Tick + SecondsToTicks(latest.Time, time, Resolution, (float)latest.Bpm / 1000);
	}

	public bool HasNotes(Instrument2 instrument, Difficulty2 difficulty) {
		return GetTrack(instrument, difficulty).Notes.Count > 0;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowEventsParseError(Chart owner, string data, int offset, string innerException = null) {
		throw new ParserException(BuildParseErrorMessage(owner, data, offset, "while parsing the events track", innerException));
	}

	public void MarkFinalized() {
		IsFinalized = true;
	}

	/// <summary>
	/// Starts from the BPM event that ListSearch.FindLastAtOrBefore returns for the tick and adds
	/// the seconds from that event's tick. With 120 BPM at tick 0 and Resolution 192, tick 384 is 1
	/// s.
	/// </summary>
	public float GetTimeAtTick(uint tick) {
		BpmEvent bpm = ListSearch.FindLastAtOrBefore<BpmEvent, List<BpmEvent>>(BpmEvents, tick, e => e.Tick);
		return bpm.Time + TicksToSeconds(bpm.Tick, tick, Resolution, (float)bpm.Bpm / 1000);
	}

	/// <summary>
	/// Rounds to the nearest tick: 0.5 s at 120 BPM and resolution 192 gives 0.5 * 120 / 60 * 192 =
	/// 192. endTime is expected to be at or after startTime.
	/// </summary>
	public static uint SecondsToTicks(float startTime, float endTime, float resolution, float bpm) {
		return (uint)Math.Round((double)((endTime - startTime) * bpm / 60f * resolution));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowSyncParseError(Chart owner, string data, int offset, string innerException = null) {
		throw new ParserException(BuildParseErrorMessage(owner, data, offset, "while parsing the sync track", innerException));
	}

	/// <summary>
	/// Times the signature from the current tempo map, so the BPM events up to its tick must
	/// already be added. A signature at the same tick as the last one replaces it; any other
	/// signature is appended as given.
	/// </summary>
	public void AddTimeSignature(RhythmEvent timeSig) {
		timeSig.Owner = this;
		timeSig.Time = GetTimeAtTick(timeSig.Tick);
		if (TimeSignatures.Count > 0 && TimeSignatures[TimeSignatures.Count - 1].Tick == timeSig.Tick) {
			TimeSignatures[TimeSignatures.Count - 1] = timeSig;
		}
		else {
			TimeSignatures.Add(timeSig);
		}
	}

	/// <summary>
	/// StreamReader uses its default UTF-8 decoding with byte-order-mark detection.
	/// </summary>
	private void loadChart(byte[] data) {
		using MemoryStream mem = new(data);
		using StreamReader reader = new(mem);
		ParseChartFile(reader);
	}

	/// <summary>
	/// Copies the header Offset, in seconds, into the global track metadata as whole milliseconds
	/// (0.25 becomes 250), but only while that global value is still 0, so an offset already set
	/// there is kept.
	/// </summary>
	private void LoadComplete() {
		if (GlobalVariables.instance.trackMetaData.SongOffset == 0) {
			GlobalVariables.instance.trackMetaData.SongOffset = (int)(SongOffset * 1000f);
		}
	}

	/// <summary>
	/// The first end marker wins; later calls are ignored.
	/// </summary>
	public void SetEndEvent(uint tick) {
		if (EndEvent == null) {
			EndEvent = new EndMarker("end", tick);
			EndEvent.Owner = this;
		}
	}

	/// <summary>
	/// The result is negative when position2 comes before position1.
	/// </summary>
	public float GetTimeBetweenTicks(uint position1, uint position2) {
		if (position1 != position2) {
			return GetTimeAtTick(position2) - GetTimeAtTick(position1);
		}
		return 0;
	}

	/// <summary>
	/// Sets the event's Time by running the last stored tempo up to its tick. With the last event
	/// at tick 0, 0 s, 120 BPM and Resolution 192, a new event at tick 768 gets 768 / 192 * 60 /
	/// 120 = 2 s. The first event must be at tick 0, because no earlier tempo exists. An event at
	/// the same tick as the last one replaces it and keeps the computed time, which equals the
	/// replaced event's time.
	/// </summary>
	public void AddBpmEvent(BpmEvent bpm) {
		bpm.Owner = this;
		int count = BpmEvents.Count;
		float pos;
		if (count == 0 && bpm.Tick == 0) {
			// The first tempo event starts the song.
			pos = 0;
		} else {
			BpmEvent last = BpmEvents[count - 1];
			pos = last.Time + TicksToSeconds(last.Tick, bpm.Tick, Resolution, (float)last.Bpm / 1000);
		}
		bpm.Time = pos;
		if (count > 0 && BpmEvents[count - 1].Tick == bpm.Tick) {
			BpmEvents[count - 1] = bpm;
			return;
		}
		BpmEvents.Add(bpm);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ThrowLexError(Chart owner, string data, int offset, string msg = null, string innerException = null) {
		throw new LexerException(BuildLexErrorMessage(owner, data, offset, msg, innerException));
	}

	/// <summary>
	/// Set from a "coda" text in the events track; a later coda replaces an earlier one.
	/// </summary>
	public CodaMarker CodaEvent { get; set; }

	/// <summary>
	/// The numeric value is the position inside each instrument's block of DifficultyCount parser
	/// slots.
	/// </summary>
	public enum Difficulty2 : int {
		Expert = 0,
		Hard = 1,
		Medium = 2,
		Easy = 3,
	}

	/// <summary>
	/// The value times DifficultyCount gives the first parser slot of the instrument's block.
	/// Vocals, Crowd and None (7 to 9) form the range that ParseInstrumentTrackEntries skips.
	/// </summary>
	public enum Instrument2 : int {
		Guitar = 0,
		GuitarCoop = 1,
		Bass = 2,
		Keys = 3,
		Drums = 4,
		GHLGuitar = 5,
		GHLBass = 6,
		Vocals = 7,
		Crowd = 8,
		None = 9,
		Rhythm = 10,
		ProDrums = 11,
		GHLRhythm = 12,
		GHLGuitarCoop = 13,
		Song = 16,
	}
}
