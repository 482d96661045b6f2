/*
 * Provides debug buttons that each switch one category of scene content between active and
 * inactive: all animations, all units and buildings, or one of four assigned root objects. Start
 * wires each button to its toggle method.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{
	public class PerformanceTest : MonoBehaviour
	{
		public UIButtonClick OffAnimationButtons;
		public UIButtonClick OffLights;
		public UIButtonClick OffUnits;
		public UIButtonClick OffUIs;
		public UIButtonClick OffBGs;
		public UIButtonClick OffDecor;
		public UIButtonClick OffGroud;

		public GameObject UIRoot;
		public GameObject DecotarionRoot;
		public GameObject GroundRoot;
		public GameObject BGRoot;

		List<BaseObject > UnitObjs;

		void Start ()
		{
			OffAnimationButtons.OnMouseUpClick += ()=> { OffAnims (); };
			OffLights.OnMouseUpClick += ()=> { OffLight (); };
			OffUnits.OnMouseUpClick += ()=> { OffUnit (); };
			OffUIs.OnMouseUpClick += ()=> { OffUI (); };
			OffBGs.OnMouseUpClick += ()=> { OffBG (); };
			OffDecor.OnMouseUpClick += ()=> { OffDecoration (); };
			OffGroud.OnMouseUpClick += ()=> { OffGround (); };
		}

		void OffAnims ()
		{
			Animation [] objs = FindObjectsOfType(
				typeof(Animation)) as Animation[];
			if (objs.Length == 0) return;

			// The first component's state decides the new state for all of them, so mixed states
			// become uniform: if the first is enabled, every one is disabled.
			bool enable = objs[0].enabled;

			for (int i = 0; i < objs.Length; ++i)
				objs[i].enabled = !enable;
		}

		void OffLight ()
		{
		}

		void OffUnit ()
		{
			// Units and buildings are collected once and kept, because FindObjectsOfType does not
			// return inactive objects and could not find them again to reactivate them.
			if (UnitObjs == null) {
				UnitObjs = new List<BaseObject > (FindObjectsOfType (
				typeof(Unit)) as Unit[]);
				UnitObjs.AddRange (FindObjectsOfType (
				typeof(Building)) as Building[]);
			}
			UnitObjs.RemoveAll(o => o == null); // destroyed since
			if (UnitObjs.Count == 0) return;

			bool enable = UnitObjs[0].gameObject.activeSelf;

			for (int i = 0; i < UnitObjs.Count; ++i)
				UnitObjs[i].gameObject.SetActive (!enable);
		}

		void OffUI ()
		{

			UIRoot.SetActive (!UIRoot.activeSelf);

		}

		void OffBG ()
		{

			BGRoot.SetActive (!BGRoot.activeSelf);

		}

		void OffDecoration ()
		{
			
			DecotarionRoot.SetActive (!DecotarionRoot.activeSelf);
			
		}

		void OffGround ()
		{
			
			GroundRoot.SetActive (!GroundRoot.activeSelf);
			
		}
	}
}
