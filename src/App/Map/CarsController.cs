/*
 * Cars drive across the map on four horizontal lanes. Each car runs in its own coroutine that
 * picks a random lane, checks the spacing on it, and moves the car from one screen edge to the
 * other. Lanes 0 and 1 run left to right, and lanes 2 and 3 run right to left. A shared list per
 * lane holds the cars now on that lane; it is used to keep cars apart and to choose a duration so
 * a new car arrives after those ahead. On arrival a car removes itself from its lane and starts a
 * fresh coroutine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Map
{
	public class CarsController : MonoBehaviour
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft
		}

		/// <summary>
		/// Lanes grouped by direction; only the LeftToRight entry is read, to tell whether a chosen
		/// lane moves left to right.
		/// </summary>
		private static readonly ReadOnlyDictionary<Direction, IReadOnlyList<Track>> Tracks =
			new ReadOnlyDictionary<Direction, IReadOnlyList<Track>>(new Dictionary<Direction, IReadOnlyList<Track>>
			{
				{
					Direction.LeftToRight,
					new List<Track>
					{
						Track.Track0,
						Track.Track1
					}
				},

				{
					Direction.RightToLeft,
					new List<Track>
					{
						Track.Track2,
						Track.Track3
					}
				}
			});

		/// <summary>
		/// Base Y of each lane; half the car sprite's height is added later so the car sits on this
		/// line.
		/// </summary>
		private ReadOnlyDictionary<Track, float> TrackYs = new ReadOnlyDictionary<Track, float>(
			new Dictionary<Track, float>
			{
				{Track.Track0, -2.55f},
				{Track.Track1, -2.78f},
				{Track.Track2, -2.98f},
				{Track.Track3, -3.23f}
			}
		);

		[SerializeField] private GameMovingObjectZ[] _cars;

		/// <summary>
		/// Cars currently travelling on each lane. Awake fills in an empty list for every Track
		/// before any coroutine starts, so lookups never miss a key.
		/// </summary>
		private Dictionary<Track, List<GameMovingObjectZ>> _trackObjects =
			new Dictionary<Track, List<GameMovingObjectZ>>();

		private void Awake()
		{
			foreach (Track track in Enum.GetValues(typeof (Track)).Cast<Track>())
			{
				_trackObjects[track] = new List<GameMovingObjectZ>();
			}

			foreach (var car in _cars)
			{
				// start=true makes the first pass skip the initial wait and drop the car at a
				// random point along its route, so the road is already busy.
				StartCoroutine(MoveCar(car, true));
			}
		}

		private System.Collections.IEnumerator MoveCar(GameMovingObjectZ car, bool start = false)
		{
			while (true)
			{
				var track = GetRandomTrackNumber();
				bool left = Tracks[Direction.LeftToRight].Contains(track);
				int initX = left ? -10 : 10;

				if (!start)
				{
					yield return new WaitForSeconds(UnityEngine.Random.Range(0.4f, 3f));
				}

				// A car enters a lane only if every car on it is more than 1.5 units from the
				// spawn X; for example, spawning at -10 is blocked by a car at -9.
				if (_trackObjects[track].All(tmpCar => Mathf.Abs(initX - tmpCar.transform.position.x) > 1.5f))
				{
					// Empty lane: 6s. First pass: the longest Duration on the lane. Later passes:
					// the largest remaining time, Duration*(1-Progress), plus about 1.43s.
					// Example: a car with Duration 10 at Progress 0.5 gives 5+1.43=6.43, so the
					// new car takes at least 6.43s.
					float minDuration = _trackObjects[track].Count == 0
						? 6f
						: start
							? _trackObjects[track].Max(tmpCar => tmpCar.Duration)
							: _trackObjects[track].Max(tmpCar => tmpCar.Duration * (1f - tmpCar.Progress) + 1.4285715f);

					car.Duration = UnityEngine.Random.Range(minDuration, 14f);
					// A negative X scale mirrors the sprite for cars moving right to left.
					car.transform.localScale = new Vector3(left ? 1 : -1, 1, 1);
					float y = TrackYs[track] + car.GetComponent<SpriteRenderer>().bounds.size.y / 2;
					// Track0 gets z -0.1 and Track3 gets -0.4, so each lane has its own depth.
					float z = -((int) track + 1) / 10f;
					// On arrival the car is removed from its lane and a new coroutine starts
					// without the start flag; by then this coroutine has already left its loop
					// through break.
					car.Move(new Vector3(initX, y, z), new Vector3(-initX, y, z), delegate
					{
						_trackObjects[track].Remove(car);
						StartCoroutine(MoveCar(car));
					});
					if (start)
					{
						car.Progress = UnityEngine.Random.Range(0f, 1f);

						// A random starting Progress can place the car on top of another one. The
						// car is then reset, stopped and not added, and the loop tries again
						// later.
						if (_trackObjects[track].Any(tmpCar =>
							Mathf.Abs(car.transform.position.x - tmpCar.transform.position.x) < 1.5f))
						{
							car.Progress = 0;
							car.Stop();
							yield return new WaitForSeconds(UnityEngine.Random.Range(0.4f, 1f));
						}
						else
						{
							_trackObjects[track].Add(car);
							break;
						}
					}
					else
					{
						_trackObjects[track].Add(car);
						break;
					}
				}
				else
				{
					yield return new WaitForSeconds(UnityEngine.Random.Range(0.4f, 1f));
				}

				// After the first pass, each retry waits 0.4 to 3s before spawning.
				start = false;
			}
		}

		private Track GetRandomTrackNumber()
		{
			// Each call picks uniformly among all four lanes.
			List<Track> trackList = Enum.GetValues(typeof (Track)).Cast<Track>().ToList();
			return trackList[UnityEngine.Random.Range(0, trackList.Count)];
		}

		private enum Track
		{
			Track0,
			Track1,
			Track2,
			Track3
		}
	}
}
