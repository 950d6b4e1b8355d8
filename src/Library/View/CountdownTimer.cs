/*
 * Shows the time left until a moment (start + duration, in UTC ticks) as HH:MM on the Text of the
 * same object, rounded up to whole minutes so that 00:00 appears only at the end. Update refreshes
 * the text every frame while the countdown runs and raises OnCountdownEnd once when the time is up,
 * also when it was already up at StartCountdown (then on the next frame). StopCountdown stops it
 * without raising the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    [RequireComponent(typeof(Text))]
    public class CountdownTimer : MonoBehaviour
    {
        private const string TimeFormat = "{0:00}:{1:00}";

        public delegate void CountdownEndHandler();

        public event CountdownEndHandler OnCountdownEnd;

        private long _endTimeUtcTicks;
        private bool _running;

        public void StartCountdown(long startTimeUtcTicks, long durationTicks)
        {
            _endTimeUtcTicks = startTimeUtcTicks + durationTicks;
            _running = true;
            // The event is left to Update: callers start the countdown in the middle of their own
            // view update and would be re-entered.
            UpdateText(GetTicksLeft());
        }

        public void StopCountdown()
        {
            _running = false;
        }

        private void Update()
        {
            if (!_running)
                return;

            long ticksLeft = GetTicksLeft();
            UpdateText(ticksLeft);
            if (ticksLeft == 0)
            {
                _running = false;
                if (OnCountdownEnd != null)
                    OnCountdownEnd();
            }
        }

        private long GetTicksLeft()
        {
            return Math.Max(0, _endTimeUtcTicks - DateTime.UtcNow.Ticks);
        }

        private void UpdateText(long ticksLeft)
        {
            // Example: 1 h 30 min 10 s left gives 01:31.
            long minutes = (ticksLeft + TimeSpan.TicksPerMinute - 1) / TimeSpan.TicksPerMinute;
            GetComponent<Text>().text = string.Format(TimeFormat, minutes / 60, minutes % 60);
        }
    }
}
