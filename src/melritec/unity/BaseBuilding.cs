using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace melritec.unity
{
	// Base class for map building
	public partial class BaseBuilding : BaseObject {
		[System.NonSerialized]
		public GameObject healthBar;
		protected HealthBarController healthController;
		// Maximum health
		public int health = 200;

		// Current health
		protected int curHealth;
		// Points on the grid that are occupied by this building
		protected Point[] occupiedPoints;
		// Unit renderer
		protected MeshRenderer Model_;
		// Is building host someone
		public bool isHostage;
		// If it's a field
		public GameObject field;
		// Is building a radio station
		public bool radiostation;

		/// <summary>
		/// Health is filled here, before Start; RestoreSavedState called later overrides it.
		/// </summary>
		private void Awake() 
		{
			// Set type
			objType = ObjectType.Building;
			// Fill health
			curHealth = health;
			// Init model
			FindMeshRenderer(transform);
		}
		
		public virtual void Start()
		{
			// Create health bar
			InitHealthBar();
		}

		// Health bar under the model, as a unit has
		protected override void InitHealthBar()
		{
			// With no SceneManager, healthBar stays null; every later health bar method checks for
			// null and does nothing.
			if (melritec.unity.cosmo.SceneManager.Instance == null) return;
			healthBar = Instantiate(melritec.unity.cosmo.PrefabsLibrary.Instance.healthBarPrefab) as GameObject;
			healthController = healthBar.GetComponent<HealthBarController>();
			healthBar.transform.rotation = Camera.mainCamera.transform.rotation;
			Renderer r = Model != null ? (Renderer)Model : Model_;
			if (r != null) {
				// The bar sits at the bottom of the model bounds. For example, a center y of 1.5
				// and extents y of 1 give 0.5. It is pulled back by a quarter of the model's
				// depth.
				healthYOffset = r.bounds.center.y - r.bounds.extents.y;
				healthZOffset = r.bounds.extents.z / 2;
			}
			ShowHealthBar(true);
		}
				
		/// <summary>
		/// Depth-first search of the children only; the first child with a MeshRenderer or
		/// SkinnedMeshRenderer stops it. Both fields are rewritten for every child tried, so they
		/// end up null when nothing is found.
		/// </summary>
		protected void FindMeshRenderer(Transform trans) {
			for (int i=0;i<trans.childCount;i++) {
				Model_ = trans.GetChild(i).GetComponent<MeshRenderer>();
				Model = trans.GetChild(i).GetComponent<SkinnedMeshRenderer>();
				if (Model != null || Model_ != null) {
					break;
				}
				if (trans.childCount>0) FindMeshRenderer(trans.GetChild(i));
				if (Model != null || Model_ != null) {
					break;
				}
			}
		}
		
		// Get points occupied by building
		public Point[] MapPoints {
			get {
				// Defaults to the single cell under the building, computed once and cached. It
				// needs BaseInstance and can be Point.Unspecified off the map.
				return occupiedPoints ?? (occupiedPoints = new[] { BaseMapManager.BaseInstance.GetCellIndexByPosition(transform.position) });
			}
		}
		
		// Get current health
		public int CurHealth {
			get {
				return curHealth;
			}
		}
		
		// Check if it's dead
		public override bool IsDead {
			get {
				return curHealth <= 0;
			}
		}
		
		public HealthBarController HealthBarCntr {
			get {
				return healthController;
			}
		}

		// Deal damage to this building
		public void TakeDamage(int damage, float flyTime) {
			// No more damage if it's already dead
			if (IsDead) return;
			
			// Damage lands after flyTime. Hits still in flight are checked for death again when
			// they arrive.
			StartCoroutine(WaitFlyTime(damage, flyTime));
		}
		
		IEnumerator WaitFlyTime(int d, float flyTime) {
			// Randomize damage on 10%
			int disp = (int)(d*0.1f);
			d += UnityEngine.Random.Range(-disp, disp);
			yield return new WaitForSeconds(flyTime);
			// An earlier hit may have brought it down while this one flew
			if (IsDead) { BaseUnit.block = false; yield break; }
			
			// The popup shows the damage capped at the remaining health, so 30 damage on 12 health
			// shows "-12".
			ShowPopUpText("-" + Mathf.Min(d, curHealth), Color.red);
			
			curHealth -= d;
			if (curHealth <= 0) {
				curHealth = 0;
				OnDeath();
			}
			
			// Update health bar
			updateHealth();
			
			// BaseUnit.block is cleared on both exits, including the already-dead one.
			BaseUnit.block = false;
		}
		
		// Turn on/off health bar and show possible damage
		public void ShowHealthBar(bool state) {
			// Show/hide health bar
			if (healthBar != null) healthBar.SetActive(state);
			
			if (state) {
				UpdateHealthBarPos();
				updateHealth();
			}
		}
		
		// Set specified health
		// We need to do this in public area
		public void updateHealth() {
			// If health bar doesn't exist or disabled
			if (healthBar == null || !healthBar.activeSelf) return;
			
			healthController.SetHealth(curHealth, health);
		}
		
		// Update health bar position
		public void UpdateHealthBarPos() {
			// If health bar doesn't exist or disabled
			if (healthBar == null || !healthBar.activeSelf) return;

			Vector3 targetPos = Vector3.zero;
			if ( Model != null ) {
				targetPos = Model.renderer.bounds.center;
			} else if ( Model_ != null ) {
				targetPos = Model_.renderer.bounds.center;
			}
			
			// Move health bar
			targetPos.y = healthYOffset;
			targetPos.z -= healthZOffset;
			
			healthBar.transform.position = targetPos;
		}
		
		// Restore saved state
		public void RestoreSavedState(int pHealth) {
			// Zero or negative saved health becomes 0, so IsDead holds.
			if(pHealth <= 0f) curHealth = 0;
			else curHealth = pHealth;
		}
		
		// Are any of the building alive?
		public static bool IsAnyBuildingsAlive(IList<BaseBuilding> buildings) {
			// Null entries are skipped; an empty list gives false.
			foreach (BaseBuilding building in buildings) {
				if (building != null && !building.IsDead) return true;
			}
			return false;
		}
		
		// Are all of the building alive?
		public static bool IsAllBuildingsAlive(IList<BaseBuilding> buildings) {
			// Null entries count as alive; an empty list gives true.
			foreach (BaseBuilding building in buildings) {
				if (building != null && building.IsDead) return false;
			}
			return true;
		}
	}
}
