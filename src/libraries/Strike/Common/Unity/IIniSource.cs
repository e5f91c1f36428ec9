public interface IIniSource
{
}
