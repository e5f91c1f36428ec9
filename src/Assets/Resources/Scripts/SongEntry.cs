public class SongEntry
{
}
