/*
 * Core state and turn behaviour for a game unit. Awake and Start set up the stats, the bonus
 * arrays, the model renderer, a trigger collider and the per-round budgets. After that, Update
 * moves the unit along movePath and turns it toward shootTarget each frame. Shoot only records the
 * target and callback and raises the static block flag; the firing coroutine starts from
 * updateRotation once the unit faces its target. RestoreRoundSettings refills the per-round move,
 * shoot and back-shot limits, and RestoreSavedState reloads health, ammo and facing; static
 * helpers scan unit lists for survivors, and the camera helpers focus on or test the unit.
 */
using UnityEngine;
using System.Collections;
using melritec.unity.iTweens;

namespace melritec.unity
{
    public partial class BaseUnit : melritec.unity.BaseObject
    {
        public delegate bool EndTaskEventHandler(object sender);

        public delegate void EndTutorialTaskEventHandler();

        public EndTaskEventHandler EndShoot;
        public EndTaskEventHandler EndMove;
        public EndTutorialTaskEventHandler EndMovePointTutorial;
        public EndTutorialTaskEventHandler EndShootTutorial;
        public delegate void EndOfTaskDelegate(BaseUnit unit, TaskType tt);
        public string unitName;
        public int moveRadius;
        public int shootRadius;
        /// <summary>
        /// Measured in degrees: updateRotation converts it with Deg2Rad and applies it once per
        /// Update call, with no frame-time scaling, so at 2 a 90 degree turn takes about 45 frames.
        /// </summary>
        public float noMoveRotationMinAngle = 10;
        public float moveSpeed = 20;
        public float maxRadiansDelta = 2;
        public float maxMagnitudeDelta = 10;
        public bool forceField;
        public int health = 200;
        public int damage = 50;
        public int ammo = 5;
        public GameObject[] goEnergyStations;
        public bool isCaptain = false;
        public bool isMustSurvive = false;
        public int nextUpgradeCost;
        public GameObject nextUpgradeUnit;
        public int level;
        public int unitStaticNum = -1;
        public GameObject rocket = null;
        public float rockSpeed = 0.0010f;
        protected GameObject hitEf;

        protected GameObject shooted = null;

        /// <summary>
        /// Shared by every unit: Shoot sets it, and the Start of any unit clears it.
        /// </summary>
        public static bool block = false;

        public static BaseUnit shootObj = null;

        /// <summary>
        /// These four arrays have six slots each and line up by index; originalParams holds health,
        /// damage, shootRadius, moveRadius, ammo and a zero, in that order.
        /// </summary>
        protected int[] originalParams;
        protected int[] bonusParams;
        protected float[] percentBonuses;
        protected int[] pickedBonus;

        public int BackShootCount = 1;
        protected int buyingBonusCount = 1;

        [HideInInspector]
        public int backShootLeft = 1;

        public delegate void BackShootKillHandler();
        public BackShootKillHandler OnBackSootKill;

        public bool BackShootFirst = false;

        public GameObject healthBar = null; // GameObject healthbar
        public bool endlessAmmo;

        [System.NonSerialized]
        public HealthBarController healthController = null;

        protected BaseObject shootTarget;
        protected Vector3[] movePath; // лист точек пути
        protected int movePathStep; // Сколько точек пути пройдено
        protected Vector3 moveDirection; // Сторона, куда смотрит объект
        protected int moveRadiusLeft; // скольго клеток юнит может еще переместить до конца хода
        protected int shootRadiusLeft; // Скольго клеток юнит может еще выстрелить
        protected int curHealth;
        protected int curAmmo;
        protected GameObject StaticObjects;


        protected EndOfTaskDelegate mthShootEnd; // Ссылка на метод, который будет вызван после окончания стрельбы
        protected EndOfTaskDelegate mthMoveEnd; // Ссылка на метод, который будет вызван после окончания передвижения
        protected bool hitOnce;
        protected bool unitFlyOver;
        protected float wayBuildingHeight;
        protected float prevMoveDist = 0;
        protected bool isBackShoot;
        protected GameObject m_Flag;
        private float lx, ly;
        private float count;
        /// <summary>
        /// Set together with shootTarget in Shoot; IsShooting stays true while either of them is
        /// non-null.
        /// </summary>
        protected BaseObject shootTarget_;
        protected float m_AdditiolalWait = 0.0f;
        public static float flyTime;

        [HideInInspector]
        public bool wasShootFirst = false;

        [HideInInspector]
        public bool buildingOnWay = false;

        public static Vector3 targetPos;

        //**************************************************//
        //------------------CORE FUNCTIONS------------------//
        //************************************************//
        protected virtual void Awake()
        {
            objType = ObjectType.Unit;

            movePath = null;
            moveDirection = Constants.sUpDirection;
            curHealth = health;
            curAmmo = ammo;
            // Takes a snapshot of the inspector values before any bonus changes them, so the base
            // stats stay available.
            originalParams = new int[] { health, damage, shootRadius, moveRadius, ammo, 0 };
            bonusParams = new int[] { 0, 0, 0, 0, 0, 0};
            pickedBonus = new int[] { 0, 0, 0, 0, 0, 0};

            percentBonuses = new float[] {1, 1, 1, 1, 1, 1};

            for (int i = 0; i < percentBonuses.Length; i++)
            {
                percentBonuses[i] = 1;
                pickedBonus[i] = 0;
            }

            // Later code such as UpdateHealthBarPos, UnitOnCamera and the respawn fade reads
            // Model, so the unit needs a skinned mesh somewhere below its root.
            FindMeshRenderer(transform);

            // Only the first object with this tag is kept; if there is none, StaticObjects stays
            // null.
            GameObject[] temp = GameObject.FindGameObjectsWithTag("StaticObjects");

            if (temp.Length > 0)
                StaticObjects = temp[0];
        }

        protected virtual void Start()
        {
            InitHealthBar();


            // The trigger sphere is added in code at radius 1.1; flying units get a centre
            // slightly below the pivot and ground units one half a unit above it.
            SphereCollider collider = gameObject.AddComponent<SphereCollider>() as SphereCollider;
            collider.isTrigger = true;
            collider.radius = 1.1f;
            if (MoveType == UnitMoveType.Fly)
                collider.center = new Vector3(0, -0.1f, 0);
            else
                collider.center = new Vector3(0, 0.5f, 0);

            // Starts the unit with full move, shoot and back-shot budgets for the round.
            RestoreRoundSettings();

            BaseUnit.block = false;
        }

        protected virtual void Update()
        {
            // Moving and turning are checked on their own, so a unit can turn toward a shoot
            // target in a frame where it is still following its path.
            if (movePath != null)
                updateMoving();

            if (shootTarget != null)
                updateRotation();
        }

        /// <summary>
        /// Depth-first search below trans, not counting trans itself: child i and its whole subtree
        /// are searched before child i+1, and the first SkinnedMeshRenderer found wins.
        /// </summary>
        void FindMeshRenderer(Transform trans)
        {
            // trans - item
            for (int i = 0; i < trans.childCount; i++) {
                // Model is overwritten on every probe, so a search that finds nothing leaves it
                // null.
                Model = trans.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                if (Model != null)
                    return;
                if (trans.GetChild(i).childCount > 0) {
                    FindMeshRenderer(trans.GetChild(i));
                    if (Model != null) return;
                }
            }
        }

        public void RespawnEffect()
        {
            StartCoroutine(GetRespawnEffect());
        }

        private IEnumerator GetRespawnEffect()
        {
            float time = 0;

            Model.material.SetFloat("_AdditiveCooficient", 1);

            while (time < 2.0f)
            {
                // Fades the shader value linearly from 1 toward 0 over two seconds; for example,
                // it is 0.75 at 0.5 s and 0.25 at 1.5 s.
                Model.material.SetFloat("_AdditiveCooficient", 1f - time / 2);
                time += Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }

        /// <summary>
        /// Does not fire straight away: it checks ammo, sets the back-shot radius, stores the
        /// target and callback, and leaves turning and firing to updateRotation.
        /// </summary>
        public virtual void Shoot(BaseObject target, EndOfTaskDelegate shootEnd, bool cameraFocus = false)
        {
            // With no ammo, the callback runs at once and no target is set, so block is not raised
            // and the unit does not turn.
            if (curAmmo <= 0)
            {
                if (shootEnd != null)
                    shootEnd(this, TaskType.Shoot);

                return;
            }

            if (cameraFocus)
                MoveCameraToUnit();

            BaseUnit.block = true;

            // unit is null when the target is not a BaseUnit. The next checks set shootRadiusLeft
            // to 0 if this unit neither has back-shot on nor shot first, or if its target unit
            // shot first; otherwise the remaining radius is kept.
            BaseUnit unit = target as BaseUnit;

            // Юнит не может отстреливаться при выключенной обратном выстреле
            // И при этом юнит не запускал первый обратный выстрел
            if (!isBackShoot && !wasShootFirst)
                shootRadiusLeft = 0;
            else if (unit != null && unit.wasShootFirst)
                shootRadiusLeft = 0;
            // Обратный выстрел юнатов и других объектов отличается на единицу в своих радиусах выстрелов, по этому юнит
            // имеет право на обратный выстрел без заряда обратного выстрела

            shootTarget = target;
            shootTarget_ = target;
            // Uses +=, so a callback passed by each Shoot call is added to the chain rather than
            // replacing it.
            mthShootEnd += shootEnd;
            // Логика по повороту к цели и дальнейшая анимация, в том числе и отображение снарядов
            // переносятся в Update(), а точнее, в метод updateRotation(), так как юнит еще может
            // двигаться
        }

        /// <summary>
        /// Runs every frame while shootTarget is set: it turns moveDirection toward the target in
        /// the horizontal plane and starts getShooting once the two are within one degree.
        /// </summary>
        private void updateRotation()
        {
            // Считаем, куда нам нужно повернуть юнита
            Vector3 targetDirection = shootTarget.gameObject.transform.position - transform.position;

            // Меняем угол поворота медленно (для наглядности), причем такой, чтобы он
            // соответствовал скорости поворота оружия
            moveDirection = Vector3.RotateTowards(new Vector3(moveDirection.x, 0, moveDirection.z), new Vector3(targetDirection.x, 0, targetDirection.z), maxRadiansDelta * Mathf.Deg2Rad, maxMagnitudeDelta);
            // The y parts are zeroed so that Vector3.Angle measures only the horizontal turn still
            // needed.
            targetDirection.y = 0;
            moveDirection.y = 0;
            float angle = Vector3.Angle(moveDirection, targetDirection);
            if (angle < 1)
            {
                // Snaps to the exact direction so the last sub-degree gap is closed.
                moveDirection = targetDirection;

                // мы достигли цели - начинаем стрельбу, тут определяем задержку перед стрельбой
                StartCoroutine(getShooting());
            }

            transform.rotation = Quaternion.LookRotation(moveDirection);
        }

        public override void TakeDamage(int demage)
        {
            // The amount is handed to the WaitFlyTime coroutine, so this call does not change
            // curHealth by itself.
            StartCoroutine(WaitFlyTime(demage));
        }

        /// <summary>
        /// Expects a move-end callback to be set; it invokes the chain once and then clears it, so
        /// each registration fires only one time.
        /// </summary>
        protected void mthMoveEndCall()
        {
            mthMoveEnd(this, TaskType.Move);
            mthMoveEnd = null;
        }

        /// <summary>
        /// Keeps the health bar following the model for the given number of seconds, one update per
        /// frame.
        /// </summary>
        protected IEnumerator TimeUpdateHealthBarPos(float time)
        {
            float t = 0;
            while (t < time)
            {
                UpdateHealthBarPos();
                t += Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }

        public void InitLock()
        {
            // Goes through the LockUnit setter, so its unselect side effect applies too.
            LockUnit = forceField;
        }

        public int CurHealth
        {
            get { return curHealth; }
        }

        public int CurAmmo
        {
            get { return curAmmo; }
        }

        public override bool IsDead
        {
            get { return curHealth <= 0; }
        }

        public Faction FactionId
        {
            get { return factionId; }
            set { factionId = value; }
        }

        public bool IsMoving
        {
            get { return movePath != null; }
        }

        public bool IsShooting
        {
            get { return shootTarget != null || shootTarget_ != null; }
        }

        public int CurMoveRadius
        {
            get { return moveRadiusLeft; }
            set { moveRadiusLeft = value; }
        }

        public int CurShootRadius
        {
            get { return shootRadiusLeft; }
        }

        public override bool LockUnit
        {
            get
            {
                return forceField;
            }
            set
            {
                // When one of the player's own units (not an enemy) is unlocked, it is unselected
                // before forceField changes.
                if (!IsEnemy && value == false)
                    BaseInputManager.BaseInstance.UnSelectUnit(this);
                forceField = value;
            }
        }

        public bool IsMustSurvive
        {
            get
            {
                // Captains always count as must-survive, whatever isMustSurvive says.
                return isCaptain || isMustSurvive;
            }
        }

        public Vector3 MoveDirection { get{return moveDirection;} }

        public void SetMoveDirection(Vector3 dir)
        {
            moveDirection = dir;
            // Unlike updateRotation, this turns the unit at once, with no gradual turn.
            transform.rotation = Quaternion.LookRotation(dir);
        }

        public int BuyingBonusCount
        {
            get { return buyingBonusCount; }
            set { buyingBonusCount = value; }
        }

        public GameObject CaptureFlag
        {
            get
            {
                return m_Flag;
            }
            set
            {
                m_Flag = value;
            }
        }

        public bool isDefender { get; set; }

        public void RestoreRoundSettings()
        {
            // Resets only the per-round budgets; health and ammo are left as they are.
            moveRadiusLeft = moveRadius;
            shootRadiusLeft = shootRadius;
            backShootLeft = BackShootCount;
        }

        public void ShowHealthBar(bool state)
        {
            if (healthBar != null)
            {
                healthBar.SetActive(state);
            }
            // The bar is switched on first, because UpdateHealthBarPos and updateHealth both
            // return early while the bar is inactive.
            if (state)
            {
                UpdateHealthBarPos();
                updateHealth();
            }
        }

        public virtual void updateHealth()
        {
            // Returns without change unless a bar and a model exist and the bar is active.
            if (healthBar == null || Model == null || !healthBar.activeSelf)
                return;
            healthController.SetHealth(curHealth, health);
        }

        public void UpdateHealthBarPos()
        {
            if (healthBar == null || !healthBar.activeSelf)
                return;
            Bounds model = Model.renderer.bounds;
            Vector3 pos = model.center;
            // healthYOffset is used as an absolute height, while healthZOffset is subtracted from
            // the model centre.
            pos.y = healthYOffset;
            pos.z -= healthZOffset;
            healthBar.transform.position = pos;
        }

        public void AddHP(int hp)
        {
            curHealth += hp;
            // Caps at max health; for example, 180 + 50 with health 200 gives 200.
            if (curHealth > health)
                curHealth = health;
            updateHealth();
        }

        public virtual void RestoreAmmo()
        {
            // Refills ammo to the inspector value.
            curAmmo = ammo;
        }

        public virtual void StartNextRound()
        {}

        public override void Select(bool state)
        {
        }

        public void RestoreSavedState(int pHealth, int pAmmo, int isDefender, Vector3 pMoveDirection)
        {
            curHealth = pHealth;
            curAmmo = pAmmo;
            // Saved values below 1 mean false; for example, 0 gives false and 1 gives true.
            this.isDefender = isDefender < 1 ? false : true;
            SetMoveDirection(pMoveDirection);
            // A saved state with zero or negative health runs the death handling straight away.
            if (IsDead)
                OnDeath();
        }

        /// <summary>
        /// Null entries are skipped; an empty list returns false.
        /// </summary>
        public static bool IsAnyUnitsAlive<T>(System.Collections.Generic.IList<T> units) where T : BaseUnit
        {
            foreach (BaseUnit unit in units) {
                if (unit != null && !unit.IsDead)
                    return true;
            }

            return false;
        }

        public static bool IsAnyTransportAlive<T>(System.Collections.Generic.IList<T> units) where T : BaseUnit
        {
            foreach (BaseUnit unit in units) {
            // A transport is a unit with zero damage.
            if (unit != null && !unit.IsDead && unit.damage == 0)
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null entries do not count as dead, so an empty list or a list of only nulls returns
        /// true.
        /// </summary>
        public static bool IsAllUnitsAlive<T>(System.Collections.Generic.IList<T> units) where T : BaseUnit
        {
            foreach (BaseUnit unit in units) {
                if (unit != null && unit.IsDead)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Makes a short-lived copy of the main camera with a narrower view and tests the model
        /// bounds against its frustum.
        /// </summary>
        public bool UnitOnCamera()
        {
            GameObject go = new GameObject();
            Camera newCamera = go.AddComponent<Camera>();
            newCamera.CopyFrom(Camera.mainCamera);
            // Narrows the view to 68%; for example, a 60 degree view becomes 40.8, so the unit
            // must be near the middle of the screen.
            newCamera.fov *= 0.68f;
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(newCamera);
            GameObject.Destroy(go);
            return GeometryUtility.TestPlanesAABB(planes, Model.bounds);
        }

        public void MoveCameraToUnit()
        {
            BaseCameraManager.isMoving = true;
            float cameraFocusSpeed = (Camera.mainCamera).GetComponent<CameraManager>().cameraFocusSpeed;
            // Keeps the camera height and puts it behind the unit on z by height / 1.7; for
            // example, a camera at height 17 ends 10 units back.
            float cameraOffset = Camera.mainCamera.transform.position.y/1.7f;
            Vector3 wantedPosition = transform.position;
            wantedPosition.y = Camera.mainCamera.transform.position.y;
            wantedPosition.z -= cameraOffset;
            iTween.MoveTo(
                Camera.mainCamera.gameObject,
                iTween.Hash(
                    "position",
                    wantedPosition,
                    "time",
                    cameraFocusSpeed,
                    "easetype",
                    iTween.EaseType.linear));
            // Clears the static isMoving flag after the same time the tween takes.
            StartCoroutine(ReleaseInput(cameraFocusSpeed));
        }

        IEnumerator ReleaseInput(float afterTime)
        {
            yield return new WaitForSeconds(afterTime);
            BaseCameraManager.isMoving = false;
        }

        public void RiseOnBackshootKill()
        {
            if (OnBackSootKill != null)
                OnBackSootKill();
            else
                Debug.Log("1");
        }

        /// <summary>
        /// Pairs an active flag with a parameter array; OnEndShoot defaults to false.
        /// </summary>
        public class isActiveBonus
        {
            public bool isActive;
            public int[] Param;
            public bool OnEndShoot;

            public isActiveBonus(bool active, int[] param, bool onEndShoot = false)
            {
                isActive = active;
                Param = param;
                OnEndShoot = onEndShoot;
            }
        }
    }
}
