/*
 * Base for map objects: it holds the move, shoot and obstacle kinds that the map manager reads,
 * the cell it records, and a faction. Awake overwrites those kinds, including Inspector values,
 * with None or Unknown. Death listeners go on onDeath; OnDeath fires them once.
 */
using UnityEngine;

namespace melritec.unity
{
	/**
	 * 遊戲物件基礎
	 */
	public abstract class BaseObject : MonoBehaviour
	{
		[System.NonSerialized]
		public ObjectType objType;
		public UnitMoveType MoveType;
		public UnitShootType ShootType;
		public ObstacleType ObstacleKind;
		
		public SkinnedMeshRenderer Model;
		protected float healthYOffset;
		protected float healthZOffset;
		
		public Point MapPosition = Point.Unspecified;
		/// <summary>
		/// AI by default; IsEnemy is true for every faction except User.
		/// </summary>
		public Faction factionId = Faction.AI;
		
		public delegate void DeathDelegate();
		
		public event DeathDelegate onDeath;

		/**
         * 遊戲物件初始化
		 */
		private void Awake ()
		{
			objType = ObjectType.Unknown;
			MoveType = UnitMoveType.None;
			ShootType = UnitShootType.None;
			ObstacleKind = ObstacleType.None;
		}
		
		/// <summary>
		/// Listeners run once and are then cleared, so later calls do nothing.
		/// </summary>
		public void RiseOnDeath ()
        {
			if( this.onDeath != null)
            {
				this.onDeath();
				this.onDeath = null;
			}
		}
        /**
         * 選取到此遊戲物件
         * 注意：若傳入false，代表取消選取
         */
        public virtual void Select (bool state)
        {

        }
        /**
         * 鎖定單位
         */
        public virtual bool LockUnit { get { return false; } set { } }
        /**
        * 單向屬性
        * 注意：如果為true，代表敵人
        */
        public bool IsEnemy { get { return factionId == Faction.User ? false : true; } }
        /**
         * 單向屬性
         * 注意：如果為true，代表 He's a Dead !!
         */
        public virtual bool IsDead { get { return false; } }

        /**
         *讓物件扣血！
         */
        public virtual void TakeDamage(int damage)
        {
            
        }

        // Health bar: Unit and BaseBuilding make their own
        protected virtual void InitHealthBar()
        {
        }

        // Text that floats up above the object ("-50" on a hit)
        public virtual void ShowPopUpText(string text, Color color)
        {
            Vector3 pos = transform.position;
            // The text appears 2.5 units above the object and faces the main camera.
            pos.y += 2.5f;
            GameObject go = Instantiate(cosmo.PrefabsLibrary.Instance.HitAnimationPrefab, pos, Camera.mainCamera.transform.rotation) as GameObject;
            go.transform.GetChild(0).GetComponent<NGUI.UI.UILabel>().color = color;
            go.GetComponent<cosmo.HitAnimationText>().SetObject(pos, text);
        }

        // Killed: tell whoever listens
        public virtual void OnDeath()
        {
            RiseOnDeath();
        }
	}
}
