/*
 * The ways a tutorial step can be displayed. None is the default value.
 */
namespace Branovia.BitcoinDealer.App.Tasks
{
public enum TaskViewType
{
    None,
    TextTask,
    ClickTask,
    HoleTask,
    ClenClickTask
}
}
