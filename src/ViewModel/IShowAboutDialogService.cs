/*
 * Declares one member, Show, which takes no arguments and returns nothing.
 */
namespace SolmeRen.ViewModel
{
    public interface IShowAboutDialogService
    {
        void Show();
    }
}
