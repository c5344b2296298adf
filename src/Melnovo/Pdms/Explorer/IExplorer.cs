namespace Melnovo.Pdms.Explorer
{
    /// <summary>
    /// An explorer tree handed to other add-ins.
    /// </summary>
    public interface IExplorer
    {
    }
}
