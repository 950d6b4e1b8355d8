/*
 * Passes a pointer click on this object to the scene's MapScene, along with the location set in
 * the inspector; the MapScene is looked up once, in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Branovia.BitcoinDealer.App.Map
{
    public class MapButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Location _location;
        
        public Location Location
        {
            get { return _location; }
        }

        private MapScene _mapScene;
        
        private void Start()
        {
            _mapScene = FindObjectOfType<MapScene>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _mapScene.OnLocationClicked(_location);
        }
    }
}
