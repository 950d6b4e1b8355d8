/*
 * Stand-in for the engine's pointer event interfaces; the host calls OnPointerClick when it clicks an object.
 */
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}
