/*
 * Feeds typed characters through FilenameValidator.Validate, which returns the character when it
 * is admitted at the caret and '\0' when rejected, and updates the text and caret position by
 * reference.
 */
using Xunit;

public class FilenameValidatorTests
{
    [Fact]
    public void TypedCharactersAreAdmittedOnlyWhileTheNameStaysValid()
    {
        FilenameValidator validator = new FilenameValidator();
        string text = "";
        int pos = 0;

        // A digit as the very first character is rejected and leaves the text empty, while later
        // in the name a digit is accepted.
        Assert.Equal('\0', validator.Validate(ref text, ref pos, '1'));
        Assert.Equal("", text);
        foreach (char ch in "My-song_2")
        {
            Assert.Equal(ch, validator.Validate(ref text, ref pos, ch));
        }
        Assert.Equal('\0', validator.Validate(ref text, ref pos, ' '));
        Assert.Equal('\0', validator.Validate(ref text, ref pos, '.'));
        // Moving the caret inserts into the middle of the text, and the caret advances past the
        // inserted character, from 2 to 3.
        pos = 2;
        Assert.Equal('X', validator.Validate(ref text, ref pos, 'X'));

        Assert.Equal("MyX-song_2", text);
        Assert.Equal(3, pos);
    }
}
