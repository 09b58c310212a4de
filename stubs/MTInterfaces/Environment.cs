// Stand-in for the translation program's plug-in interface: the environment the host hands to a plug-in.
namespace RentaZo.MTInterfaces
{
    public interface IEnvironment
    {
    }

    public interface IEnvironment2 : IEnvironment
    {
        /// <summary>
        /// Shows the given topic of the program's help.
        /// </summary>
        void ShowHelp(string topic);
    }
}
