// Stand-in for the Unity engine's UnityEngine.EventSystems: pointer event data and the handler
// interfaces the scripts implement. There is no event system: nothing calls them.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position { get; }
	}

	public interface IDragHandler { }
	public interface IPointerDownHandler { }
	public interface IPointerEnterHandler { }
	public interface IPointerUpHandler { }
	public interface IPointerExitHandler { }
}
