/*
 * One per scene: names the location the scene shows, loads the scene of another location, and
 * starts the scene's music, when one is set, on the music channel.
 */
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branovia.BitcoinDealer.App
{
    public class BitcoinCommonScene : MonoBehaviour
    {
        [SerializeField]
        private Location _location;
        [SerializeField]
        private AudioClip _music;

        public Location Location
        {
            get { return _location; }
        }

        private void Start()
        {
            if (_music != null)
            {
                StaticContainer.MusicPlayer.PlayMusic(_music.name, MusicPlayer.Channel.Music);
            }
        }

        /// <summary>
        /// Each location has a scene of the same name.
        /// </summary>
        public void ChangeLocation(Location location)
        {
            SceneManager.LoadScene(location.ToString());
        }
    }
}
