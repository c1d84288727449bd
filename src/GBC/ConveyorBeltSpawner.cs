/*
 * Puts riders on a belt once at Start and on each timer tick. It reuses a rider queued by an
 * EndPoint or else instantiates a prefab, resets its sorting, and hands it to the mover at its
 * start point. Materials and dredge spawners first switch the rider's look, and the dredge kind
 * drops the rider in with a short tween before it joins the belt.
 */
using System;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class ConveyorBeltSpawner : TimedBehaviour
	{
		[SerializeField] private ConveyorBeltMover mover;
		[Header("Spawner")]
		[SerializeField] private List<GameObject> riderPrefabs = new List<GameObject>();
		[SerializeField] private int startSortOrder = 20;
		[SerializeField] private string startSortingLayer = "Default";

		[SerializeField] private bool isMaterialsSpawner;
		[SerializeField] private bool isDredgeSpawner;

		Queue<ConveyorBeltRider> queuedRiders = new Queue<ConveyorBeltRider>();

		private void Start()
		{
			this.OnTimerReached();
		}

		public void QueueRider(ConveyorBeltRider rider)
		{
			this.queuedRiders.Enqueue(rider);
			// Deactivating the rider and clearing Mover makes its current mover drop it on that
			// mover's next update.
			rider.gameObject.SetActive(false);
			rider.Mover = null;
		}

		public void SpawnRider(GameObject specificPrefab = null)
		{
			ConveyorBeltRider rider;
			if (this.queuedRiders.Count == 0)
			{
				// A queued rider takes precedence over specificPrefab. Random.Range excludes its
				// int upper bound, so with 3 prefabs the index is 0, 1 or 2.
				GameObject riderObject = Instantiate((specificPrefab != null) ? specificPrefab : this.riderPrefabs[UnityEngine.Random.Range(0, this.riderPrefabs.Count)]);
				rider = riderObject.GetComponent<ConveyorBeltRider>();
			}
			else
			{
				rider = this.queuedRiders.Dequeue();
			}
			SpriteRenderer riderRenderer = rider.GetComponent<SpriteRenderer>();
			riderRenderer.sortingOrder = this.startSortOrder;
			riderRenderer.sortingLayerName = this.startSortingLayer;
			if (this.isMaterialsSpawner)
			{
				(rider as PartsRider).ShowAsMaterials();
				rider.Initialize(this.mover, this.mover.StartPoint, transform.position);
			}
			else if (this.isDredgeSpawner)
			{
				(rider as PartsRider).ShowAsDredged();
				rider.transform.position = transform.position + Vector3.up * 0.1f;
				// The rider joins the mover only in the tween's completion callback, so the belt
				// does not move it during the 0.1 second drop.
				Tween.Position(rider.transform, transform.position, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate
				{
					rider.Initialize(mover, mover.StartPoint, transform.position);
				}, true);
			}
			else
			{
				rider.Initialize(this.mover, this.mover.StartPoint, transform.position);
			}
		}

		protected override void OnTimerReached()
		{
			this.SpawnRider(null);
		}
	}
}
