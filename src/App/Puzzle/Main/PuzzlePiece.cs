//
// ピース管理クラス
//



using UnityEngine;
using System;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Render;
using Qualaro.Unity.Utils;
using Qualaro.Utils;
using App.Common.Global;
using App.Common.Data;
using App.Common.Display;
using App.Common.Tutorial;
using System.Collections;
using pumpkin.display;
using pumpkin.swf;

namespace App.Puzzle.Main
{
	/// <summary>
	/// A board piece that keeps its grid point (row, column), drives its own state machine each
	/// frame in OnUpdate, and passes input and type-specific behaviour to a handler object picked
	/// from its piece type. Init must run first because it wires the presenter, collider and input
	/// delegates; PrepareWithPieceType or PrepareWithData then chooses the handler and registers
	/// the type with the puzzle data. Moves load a list of steps through SetDragMove,
	/// SetDragReturnMove or SetFall, and Move advances through those steps until an end status is
	/// reached. A break runs SetBreak, then BREAK waits out its delay, then ACTION through the
	/// handler, then OnBreakFinished, and finally SetWait. Reset parks the piece at row 99 and
	/// drops its handler.
	/// </summary>
	public class PuzzlePiece : PieceView
	{
		/// <summary>
		/// Members are sequential values from 0 to 12 written in hex, and the code only compares
		/// them for equality. WAIT is the only status in which isWait and isEnable are true.
		/// </summary>
		public enum Status
		{
			WAIT           = 0x0000000,
			REPLACING      = 0x0000001,
			REPLACE_END    = 0x0000002,
			RETURN_REPLACING      = 0x0000003,
			RETURN_REPLACE_END    = 0x0000004,
			FALLING        = 0x0000005,
			FALL_END       = 0x0000006,
			BREAK          = 0x0000007,
			ACTION         = 0x0000008,
			ACTION_END     = 0x0000009,
			FALLING_OUTSIDE     = 0x000000A,
			FALL_OUTSIDE_END       = 0x000000B,
			NONE        = 0x000000C,
		}
		
		/// <summary>
		/// DEFINITE is set by SetBreakStatusDefinite, and every OnUpdate clears it back to NONE, so
		/// the flag lasts only until the next update pass.
		/// </summary>
		public enum StatusCheckBreak
		{
			NONE,
			DEFINITE,
		}

		// pieceの移動計算をするためにかける一秒間あたりのフレーム数
		private const float ONE_MOVE_DURATION = 0.08f;

        /// <summary>
        /// Init replaces this with the LblIndex child's label when one exists, and _UpdateSize
        /// fills it with the piece index.
        /// </summary>
        [SerializeField]
        private UILabel _indexLabel;
		
		// -- member --
        protected PuzzleFieldPresenter _presenter;
		/// <summary>
		/// Chosen by SetHandler from the piece type. Reset destroys it and sets it to null, and
		/// most input and update paths do nothing while it is null.
		/// </summary>
		protected PuzzlePieceHandlerBase _handler;
		/// <summary>
		/// Built in Init as "Piece_" plus the index padded to two digits (index 7 gives
		/// "Piece_07"), and also used as the GameObject name.
		/// </summary>
		private string _key = string.Empty;
		private int _index;
		private int _row;
		private int _column;
		private Vector2 _size;
		private BoxCollider2D _collider;
		private UIEventTrigger _trigger;
		/// <summary>
		/// Neighbour cache; GetPerimeterPieceByDirection uses an entry when it is non-null and
		/// otherwise asks the presenter. Init adds the eight compass keys, and the NONE key only
		/// enters the dictionary once ResetPerimeterPieces assigns it.
		/// </summary>
		private Dictionary<QUALARO_Direction, PuzzlePiece> _perimeterPieces = new Dictionary<QUALARO_Direction, PuzzlePiece>();
		
		// -- status --
		private List<PuzzlePieceMoveInfo> _nextPositions;
		/// <summary>
		/// Index of the current step in _nextPositions. It is -1 after SetWait, 0 once a move list
		/// is loaded, and it can reach Count when the move has finished.
		/// </summary>
		private int _moveSequenceNum;
		/// <summary>
		/// Speed multiplier for Move. InitTimer sets it to 1.2 by default (1.0 for replace moves),
		/// and each AddFallSpeed call adds 1.2, up to a cap of 12.
		/// </summary>
		private float _timer;
		private Status _status = Status.WAIT;
		/// <summary>
		/// Written only when SetBreak succeeds; it holds the status the piece had just before
		/// BREAK.
		/// </summary>
		private Status _statusBeforeBreak;
		private StatusCheckBreak _statusCheckBreak;
		/// <summary>
		/// -1 means the move clock has not started. Move then only stamps the time, and motion
		/// begins on the following frame.
		/// </summary>
		private float _moveStartTime = -1f;
		/// <summary>
		/// Sequence number whose point was last applied, so that UpdatePointWithLastMoveInfo
		/// changes row and column at most once per step.
		/// </summary>
		private int _lastPointUpdatedSequenceNum = -1;
		private long _actionId = -1;	// PuzzleChainアクションID
		private PuzzleDefine.BreakType _breakType = PuzzleDefine.BreakType.NONE;	// 今消されているタイプ(Actionに入った際に消されているタイプを記憶する（見た目が変わるのを待ってから消されると色々面倒なことになるので）
		private PuzzleDefine.BreakType _breakType2 = PuzzleDefine.BreakType.NONE;	// Breaking中の2個目のブレイクタイプ 例えばペアとか、ダイヤとか
		/// <summary>
		/// Seconds that OnUpdate waits in BREAK before switching to ACTION. _breakDelayTimeCount
		/// adds up the frame deltas against it.
		/// </summary>
		private float _breakDelay;
		private float _breakDelayTimeCount;
		/// <summary>
		/// Keys of the four side neighbours, taken when a move starts from rest. An empty string
		/// means no neighbour was found.
		/// </summary>
		private Dictionary<QUALARO_Direction, string> _beginFallPerimeterPieceKeys = new Dictionary<QUALARO_Direction, string>();
		private int _breakScore;
		private int _changeSpecialScore;
		private bool _changeSpecialScoreEnd;
		/// <summary>
		/// Incremented by BeginCheckChain and zeroed by Reset.
		/// </summary>
		private UInt32 _countCheckChain;
		/// <summary>
		/// Filled lazily by the mySquare property and cleared by ResetSquareRef whenever the grid
		/// point changes.
		/// </summary>
		private PuzzleSquare _mySquare;
		private bool _showingHint;
		private bool _isStopping;
		private bool _isScoreAdded;
		private int _isScoreEffect;   //eff type

		/// <summary>
		/// Set on press and cleared on release. OnReleaseEventAft reads it after a 0.1 s delay to
		/// drop a release that a new press has overtaken.
		/// </summary>
		private bool _isPressStart;

		private bool _isRunEffectBreaking;
		public bool isRunEffectBreaking {
			set {
				_isRunEffectBreaking = value;
			}
			get {
				return _isRunEffectBreaking;
			}
		}


		/// <summary>
		/// The hint effect instance: HintEnable spawns and despawns it through PuzzleHintFactory.
		/// </summary>
		private QUALARO_MovieClipBehaviour hintMovieClip;
	
		// -- property --
		public int index {
			get {
				return _index;
			}
		}
		public int row {	// 99 to invalid position
			get {
				return _row;
			}
			set {
				_row = value;
			}
		}
		public int column {	// -1 to invalid position
			get {
				return _column;
			}
			set {
				_column = value;
			}
		}
		public string key {
			get {
				return _key;
			}
		}
		/// <summary>
		/// Setting the size also resizes the collider and the index label through _UpdateSize.
		/// </summary>
		public Vector2 size {
			get {
				return _size;
			}
			set {
				_size = value;
				_UpdateSize();
			}
		}
		public Status status {
			get {
				return _status;
			}
		}
		public Status statusBeforeBreak {
			get {
				return _statusBeforeBreak;
			}
		}


		public bool isWait {
			get {
				return _status == Status.WAIT;
			}
		}
		public bool isReplacing {
			get {
				return _status == Status.REPLACING;
			}
		}
		public bool isReplaceEnd {
			get {
				return _status == Status.REPLACE_END;
			}
		}
		public bool isReturnReplacing {
			get {
				return _status == Status.RETURN_REPLACING;
			}
		}
		public bool isReturnReplaceEnd {
			get {
				return _status == Status.RETURN_REPLACE_END;
			}
		}
		public bool isFalling {
			get {
				return _status == Status.FALLING;
			}
		}
		public bool isFallEnd {
			get {
				return _status == Status.FALL_END;
			}
		}
		public bool isBreak {
			get {
				return _status == Status.BREAK;
			}
		}
		public bool isAction {
			get {
				return _status == Status.ACTION;
			}
		}
		public bool isActionEnd {
			get {
				return _status == Status.ACTION_END;
			}
		}
		public bool isFallingOutside {
			get {
				return _status == Status.FALLING_OUTSIDE;
			}
		}
		public bool isFallOutsideEnd {
			get {
				return _status == Status.FALL_OUTSIDE_END;
			}
		}
		/// <summary>
		/// Only these three statuses make OnUpdate call Move. FALLING_OUTSIDE is not included, so
		/// pieces that fall outside are driven by their tween instead.
		/// </summary>
		public bool isMoving {
			get {
				return isReplacing || isReturnReplacing || isFalling;
			}
		}
		public bool isMoveEnd {
			get {
				return isReplaceEnd || isReturnReplaceEnd || isFallEnd;
			}
		}
		public bool isEnable {
			get {
				return _status == Status.WAIT;
			}
		}
		// 状態がブレイクであることが確定
		public bool isBreakStatusDefinite {
			get {
				return _statusCheckBreak == StatusCheckBreak.DEFINITE;
			}
		}
		// 移動のタイミングを計るため 0.1t 単位の数値を返す
		public float moveTimeRate {
			get {
				// Elapsed seconds divided by 0.08, or 0 before the clock starts. For example, 0.2
				// s elapsed gives 2.5.
				return (_moveStartTime == -1f ? 0f : (Time.realtimeSinceStartup - _moveStartTime) / ONE_MOVE_DURATION);
			}
		}
		
		/// <summary>
		/// Elapsed seconds since the move clock started, capped at 1; Move uses it as its progress
		/// factor. While the start time is -1 the elapsed value is larger than 1, so the result is
		/// 1, but Move returns before it reads this in that state.
		/// </summary>
		public float moveTimeRate2 {
			get {
				//swipe 速度アップ
				if(Time.realtimeSinceStartup - _moveStartTime > 1f){
				return 1f;
				}else{
				return Time.realtimeSinceStartup - _moveStartTime;
				}

			}
		}
		
		//移動でかかるスピードを加速する
		public float timer {
			get {
				// The getter clamps the stored value to 12 and writes the clamped value back.
				if(_timer >= 12f){
					_timer = 12f;
				}
			return _timer;
			}
		}
		
		//スピードの初期化
		public void InitTimer( float value = 1.2f){
			_timer = value;
			// Clearing the start time means the next Move call restarts the clock from the current
			// frame.
			_moveStartTime = -1f;
		}
		//fallストップを回避する
		public void InitStartTime()
		{
			// Used by SetFall so that a new fall's first Move call stamps a fresh start time and
			// does not move.
			_moveStartTime = -1;
		}
		
		
		/// <summary>
		/// Pure helper that leaves _timer unchanged; callers assign the result. Adding caps at 12
		/// (11.5 becomes 12), while subtracting has no lower bound.
		/// </summary>
		public float AddFallSpeed(float value, bool add = true){
			
			if(add){
				value += 1.2f;
			}else{
				value -= 1.2f;
			}
			if(value > 12f){
				value = 12f;
			}
			
			return value;
		}
		// 最後に設定した移動位置を返す
		public PuzzlePieceMoveInfo lastMoveInfo {
			get {
				if (_nextPositions == null) return null;
				if (_moveSequenceNum < 0 || _nextPositions.Count == 0) return null;
				
				// Clamps to the last step once the sequence has run past the end. With 3 steps and
				// _moveSequenceNum at 3, it returns index 2.
				var nextSequenceNum = (_moveSequenceNum >= _nextPositions.Count) ? _nextPositions.Count - 1 : _moveSequenceNum;
				return _nextPositions[nextSequenceNum];
			}
		}
		// 最初に設定した移動位置を返す
		public PuzzlePieceMoveInfo firstMoveInfo {
			get {
				if (_nextPositions == null) return null;
				// Only null is checked, so callers need a non-empty list here.
				return _nextPositions[0];
			}
		}
		// 次設定された移動情報で設置される最終をPosition
		public PuzzlePieceMoveInfo nextFinalDestination {
			get {
				if (_nextPositions == null) return null;
				if (_nextPositions.Count == 0) return null;
				// The final step of the loaded list, whatever the current sequence position is.
				return _nextPositions[_nextPositions.Count - 1];
			}
		}
		// 座標　x=row y=column
		public Vector2 point {
			get {
				// x carries the row and y the column, which is the reverse of screen axes.
				return new Vector2(_row, _column);
			}
		}
		// ローカル座標
		public Vector2 position {
			get {
				return new Vector2(
				transform.localPosition.x,
				transform.localPosition.y);
			}
		}
		public float breakDelay {
			get {
				return _breakDelay;
			}
		}
		public long actionId {
			get {
				return _actionId;
			}
		}
		public PuzzleDefine.BreakType breakType {
			get {
				return _breakType;
			}
		}
		public PuzzleDefine.BreakType breakType2 {
			get {
				return _breakType2;
			}
		}
		public int breakScore {
			get {
				return _breakScore;
			}
			set {
				_breakScore = value;
			}
		}
		public int changeSpecialScore {
			get {
				return _changeSpecialScore;
			}
			set {
				_changeSpecialScore = value;
			}
		}
		public bool changeSpecialScoreEnd {
			get {
				return _changeSpecialScoreEnd;
			}
			set {
				_changeSpecialScoreEnd = value;
			}
		}
		
		/// <summary>
		/// Marked obsolete, but SetChangeSpecialPiece in this class still reads it.
		/// </summary>
		[Obsolete ("use Event. example QUALARO_EventManager.GetDefault().Post(<eventkey>, <QUALARO_Event instance>); ")]
		public PuzzleFieldPresenter presenter {
			get {
				return _presenter;
			}
		}
		public PuzzlePieceHandlerBase handler {
			get {
				return _handler;
			}
			set {
				_handler = value;
			}
		}
		public bool isPieceNormal {
			get {
				return (_pieceType == PuzzleBlockData.PieceType.NORMAL);
			}
		}
		public bool isPieceSkill {
			get {
				return (_pieceType == PuzzleBlockData.PieceType.SKILL);
			}
		}
		public bool isPieceAddTurn {
			get {
				return (_pieceType == PuzzleBlockData.PieceType.ADD_TURN);
			}
		}
		public bool isPieceItem {
			get {
				return (_pieceType == PuzzleBlockData.PieceType.ITEM);
			}
		}
		public bool isFiexed {
			get {
				// Reading mySquare here can trigger its lazy square lookup.
				return (mySquare == null) ? false : mySquare.isFixed;
			}
		}
		/// <summary>
		/// Needs _presenter, which means Init must have run. When a square is found, the square is
		/// bound back to this piece, which makes the link two-way.
		/// </summary>
		public PuzzleSquare mySquare {
			get {
				if (_mySquare == null) {
					_mySquare = _presenter.GetSquareByPosition(_row, _column, true);
					if (_mySquare != null) _mySquare.myPiece = this;
				}
				return _mySquare;
			}
		}
		/// <summary>
		/// Checks run in this order: a parked piece (row 99) is never acting, then an active
		/// handler counts as acting, then any status other than WAIT, and finally a movie clip
		/// resting on the "Landing" label.
		/// </summary>
		public bool isActing {
			get {
				// Indexが99(usingなし) もしくはActionじゃなくて実際のActionが流れてなければActing扱い
				if(_row == 99) return false;
				if (_handler != null && _handler.isActing) {
					return true;
				}
				if (!isWait) return true;
				// Special消し
				if (movieClip.currentLabel.Equals("Landing")) {
					return true;
				}
				return false;
			}
		}
        //重複したアクションを避けるために、move待機してるピースを除外する
        public bool isPieceActing
        {
            // Same as isActing but without the handler and movie clip checks, so only a parked row
            // or a status other than WAIT decides the result.
            get {
                // Indexが99(usingなし) もしくはActionじゃなくて実際のActionが流れてなければActing扱い
                if (_row == 99){
                    return false;
                }

                if (!isWait)
                    return true;

                return false;
            }
        }
		// 消える横列かどうか
		public bool isOnTheLowerLimit {
			get {
				// Compares the current row with the lower limit row in the square's column info.
				// Without a square the result is false.
				return (mySquare == null) ? false : (row == mySquare.columnInfo.lowerLimitRow);
			}
		}
		public bool showingHint {
			get {
				return _showingHint;
			}
		}
		public bool isStopping {
			get {
				return _isStopping;
			}
		}
		public bool isScoreAdded {
			get {
				return _isScoreAdded;
			}
			set {
				_isScoreAdded = value;
			}
		}
		public int isScoreEffect {
			get {
				return _isScoreEffect;
			}
			set {
				_isScoreEffect = value;
			}
		}
		
		// -- override method --
		public override void Awake()
		{
			base.Awake();
		}
		
		/// <summary>
		/// The override body is empty, so the base OnDestroy does not run.
		/// </summary>
		public override void OnDestroy()
		{
		}
		
		// 包装した処理を返す
		private List<EventDelegate> _CreateDelegate(
			MonoBehaviour target,
			string methodName,
			GameObject go)
		{
			// Each list holds one delegate that is bound by method name. Renaming OnPressEvent or
			// the other handlers therefore requires changing the matching strings in Init.
			var eventDelegateList = new List<EventDelegate>();
			var eventDelegate = new EventDelegate();
			eventDelegate.target = target;
			eventDelegate.methodName = methodName;
			eventDelegateList.Add(eventDelegate);
			
			return eventDelegateList;
		}
		
		/// <summary>
		/// Uses Dictionary.Add for the neighbour keys, so calling Init a second time on the same
		/// object throws on the duplicate keys.
		/// </summary>
		public void Init(PuzzleFieldPresenter presenter, int index, int row, int col)
		{
			_presenter = presenter;
			_index = index;
			_key = string.Format("Piece_{0:D2}", _index);
			_row = row;
			_column = col;
			name = _key;
			
			// MonoBehavior系の処理を設定する
			var trans = transform.Find("LblIndex");
			if (trans != null) {
				_indexLabel = trans.GetComponent<UILabel>();
			}
			
			// Collider
			_collider = GetComponent<BoxCollider2D>();
			if (_collider == null) {
				_collider = gameObject.AddComponent<BoxCollider2D>();
			}

			// イベント登録
			_trigger = GetComponent<UIEventTrigger>();
			if (_trigger == null) {
				_trigger = gameObject.AddComponent<UIEventTrigger>();
			}
			// Wires the five input events to this object's handlers by name. OnClick is not
			// registered here.
			_trigger.onPress = _CreateDelegate(this, "OnPressEvent", gameObject);
			_trigger.onDragStart = _CreateDelegate(this, "OnDragStartEvent", gameObject);
			_trigger.onDrag = _CreateDelegate(this, "OnDrag", gameObject);
			_trigger.onDragEnd = _CreateDelegate(this, "OnDragEndEvent", gameObject);
			_trigger.onRelease = _CreateDelegate(this, "OnReleaseEvent", gameObject);
			
			_perimeterPieces.Add(QUALARO_Direction.TOP, null);
			_perimeterPieces.Add(QUALARO_Direction.TOP_RIGHT, null);
			_perimeterPieces.Add(QUALARO_Direction.RIGHT, null);
			_perimeterPieces.Add(QUALARO_Direction.BOTTOM_RIGHT, null);
			_perimeterPieces.Add(QUALARO_Direction.BOTTOM, null);
			_perimeterPieces.Add(QUALARO_Direction.BOTTOM_LEFT, null);
			_perimeterPieces.Add(QUALARO_Direction.LEFT, null);
			_perimeterPieces.Add(QUALARO_Direction.TOP_LEFT, null);
			
			// Only the four side directions are tracked for the keys taken at the start of a move.
			_beginFallPerimeterPieceKeys.Add(QUALARO_Direction.TOP, string.Empty);
			_beginFallPerimeterPieceKeys.Add(QUALARO_Direction.RIGHT, string.Empty);
			_beginFallPerimeterPieceKeys.Add(QUALARO_Direction.BOTTOM, string.Empty);
			_beginFallPerimeterPieceKeys.Add(QUALARO_Direction.LEFT, string.Empty);
				
		}
		
		/// <summary>
		/// Order matters: the base sets the type, then a handler is chosen for the new type, the
		/// type is added to the puzzle data's simultaneous count, and hints are cleared. SetWait is
		/// called without force, so it only resets a piece whose status is ACTION_END or one of the
		/// move-end statuses.
		/// </summary>
		public override void PrepareWithPieceType(PuzzleBlockData.PieceType pt, int t = -1, int val = -1, int type = 0)
		{
			base.PrepareWithPieceType(pt, t, val, type);
			
			// ハンドラ設定
			SetHandler();
			
			// ここまできて、エラーが出るなら初期化しているところでミスっている
			_presenter.puzzleData.AddSimultaneousCount(pieceType, type);
			
			// Any change to a piece can change which moves are hinted, so the current hint is
			// dropped.
			_presenter.ClearHint();
			
			// この関数で初期化されるのは外部の準備が終わってからになるため、ここで Wait status を設定しない
			SetWait();
		}
		
		public void PrepareWithData(PuzzleBlockData blockData)
		{
			var pt = PuzzleBlockData.PieceType.NORMAL;
			var t = -1;
			var val = 0;

			if (blockData != null) {
				// For pieceType 80 the real type comes from the sub fields. A NORMAL sub type of 0
				// makes the presenter pick a random type.
				if (blockData.pieceType == 80) {
					// 特殊タイプ
					pt = (PuzzleBlockData.PieceType)blockData.subPieceType;
					t = (pt.Equals(PuzzleBlockData.PieceType.NORMAL) && blockData.subType == 0) ? _presenter.GetPieceTypeRandom(pt) : blockData.subType;	// 特殊タイプがNormalでタイプ指定がない場合はrandom 他の特殊タイプでNormalありえない
					val = blockData.subValue;
				} else {
					// 通常ピースタイプ
					pt = (PuzzleBlockData.PieceType)blockData.pieceType;
					t = blockData.type;
					val = blockData.value;
				}
			} else {
				// 指定なしの場合は通常Pieceのタイプ1にして出すこととする
				pt = PuzzleBlockData.PieceType.NORMAL;
				// With no data the piece becomes NORMAL type 1 with value 0.
				t = 1;
			}

			PrepareWithPieceType(pt, t, val);
		}
		
		protected override void _SetSwf()
		{
			base._SetSwf();

			// Time puzzles swap the piece's movie clip label after the base swf setup.
			if (_presenter.puzzleData.isPuzzleTypeTime)
			{
				ChangePieceMcLabel("Piece_Time");	// Time パネル専用
			}
			
		}

		// ハンドラ設定
		public void SetHandler()
		{
			// The old handler is destroyed before a new one is created, so two handlers never
			// exist at once.
			if (_handler != null) {
				// ここで破棄するのもあり?
				_handler.Destroy();
				_handler = null;
			}
			
			// SKILL, ADD_TURN and ITEM get their own handlers. Every other type, including
			// DEFAULT, gets the normal handler.
			if (_pieceType.Equals(PuzzleBlockData.PieceType.SKILL)) {
				_handler = new PuzzlePieceHandlerSkill();
			} else if (_pieceType.Equals(PuzzleBlockData.PieceType.ADD_TURN)) {
				_handler = new PuzzlePieceHandlerExtend();
			} else if (_pieceType.Equals(PuzzleBlockData.PieceType.ITEM)) {
				_handler = new PuzzlePieceHandlerItem();
			} else {
				_handler = new PuzzlePieceHandlerNormal();
			}
			
			_handler.Init(this);
		}

		// ピースの種類を変更する
		public void Change(PuzzleBlockData.PieceType pt, int t, int skillType = -1)
		{
			// The old type pair is subtracted first. Both branches then add the new pair back,
			// either directly or inside PrepareWithPieceType, which keeps the count balanced.
			_presenter.puzzleData.SubSimultaneousCount(pieceType, type);
			if (pt.Equals(pieceType)) {
				type = t;
				_presenter.puzzleData.AddSimultaneousCount(pieceType, type);
			} else {
				PrepareWithPieceType(pt, t);
			}
			// A skillType of -1 restores the default view. The special view is then cleared in
			// every case.
			if (skillType == -1) {
				SetDefaultView();
			}
			handler.SetSpecialTypeViewNoAnimation(PuzzlePieceSpecialType.NONE, -1, skillType, false);
		}

		/// <summary>
		/// Sets the base view's shuffle flag and calls its SetShuffle.
		/// </summary>
		public void ChangeBef(PuzzleBlockData.PieceType pt, int t)
		{
			_isShuffle = true;
			SetShuffle();
		}
		
		// 各 PuzzlePieceHandler にアニメーション アクションが発生したことを宣言する
		// #param animation アニメーション名を指定する; 略すと名前を無視した再生になる
		public void PlayAnimation(string animation)
		{
			if (_handler == null) return;
			_handler.PlayAnimation(animation);
		}
		
		// swfのアニメーション終了
		protected override void _OnAnimationEnded(MovieClip mc, string label)
		{
			// Animation-end callbacks from the swf go to the handler; with no handler they are
			// ignored.
			if (_handler == null) return;
			_handler.OnAnimationEnded(mc, label);
		}
		
		// UIAtlas のサイズ(boundsで取得できるサイズ)
		protected void _UpdateSize()
		{
			// The collider matches the piece size, and the index label fills the same area.
			if (_collider != null) _collider.size = new Vector2(_size.x, _size.y);
			if (_indexLabel != null) {
				_indexLabel.width = (int)_size.x;
				_indexLabel.height = (int)_size.y;
				_indexLabel.text = _index.ToString();
				_indexLabel.fontSize = 32;
				_indexLabel.color = Color.black;
				_indexLabel.depth = 10;
			}
		}
		
		// ラストの移動時に取得したPointを更新する
		public void UpdatePointWithLastMoveInfo()
		{
			// Move can call this several times in one frame, and the sequence guard makes the
			// repeat calls do nothing.
			if (_moveSequenceNum == -1 || _lastPointUpdatedSequenceNum == _moveSequenceNum) {
				return;
			}
			
			var mi = lastMoveInfo;
			if (mi == null) return;

			// The old square is released before row and column change, so the next mySquare read
			// looks up the new position.
			ResetSquareRef();

			_row = mi.row;
			_column = mi.column;

			_lastPointUpdatedSequenceNum = _moveSequenceNum;
			
			ResetPerimeterPieces();
		}
		
		/// <summary>
		/// The square's link is cleared only while it still points to this piece, so a piece that
		/// has already moved in is not unbound.
		/// </summary>
		public void ResetSquareRef()
		{
			if (_mySquare != null && _mySquare.myPiece == this) {
				_mySquare.myPiece = null;
			}
			_mySquare = null;
		}
		
		public void ResetPerimeterPieces()
		{
			// clear
			_perimeterPieces[QUALARO_Direction.NONE] = null;
			_perimeterPieces[QUALARO_Direction.TOP] = null;
			_perimeterPieces[QUALARO_Direction.TOP_RIGHT] = null;
			_perimeterPieces[QUALARO_Direction.RIGHT] = null;
			_perimeterPieces[QUALARO_Direction.BOTTOM_RIGHT] = null;
			_perimeterPieces[QUALARO_Direction.BOTTOM] = null;
			_perimeterPieces[QUALARO_Direction.BOTTOM_LEFT] = null;
			_perimeterPieces[QUALARO_Direction.LEFT] = null;
			_perimeterPieces[QUALARO_Direction.TOP_LEFT] = null;
		}
		
		// #bottom get/setPointがからちゃんと値更新してないとだめですね
		public Vector2 GetPerimeterPositionByDirection(QUALARO_Direction direction)
		{
			// Rows grow downward, so TOP is row - 1. Only the four side directions are supported.
			if (direction.Equals(QUALARO_Direction.TOP)) return new Vector2(_row - 1, _column);
			if (direction.Equals(QUALARO_Direction.RIGHT)) return new Vector2(_row, _column + 1);
			if (direction.Equals(QUALARO_Direction.BOTTOM)) return new Vector2(_row + 1, _column);
			if (direction.Equals(QUALARO_Direction.LEFT)) return new Vector2(_row, _column - 1);
			// Any diagonal or NONE direction returns (-1, -1).
			return new Vector2(-1, -1);	// 無効な位置をかえす
		}
		
		// #param direction
		public PuzzlePiece GetPerimeterPieceByDirection(QUALARO_Direction direction)
		{
			PuzzlePiece ret = null;
			if (direction.Equals(QUALARO_Direction.NONE)) {
				// Each branch prefers the cached neighbour and falls back to the presenter's grid
				// lookup at the offset. A diagonal such as TOP_RIGHT uses (row - 1, column + 1).
				ret = _perimeterPieces[QUALARO_Direction.NONE] ?? _presenter.GetPieceByPosition(_row, _column);
			} else if (direction.Equals(QUALARO_Direction.TOP)) {
				ret = _perimeterPieces[QUALARO_Direction.TOP] ?? _presenter.GetPieceByPosition(_row - 1, _column);
			} else if (direction.Equals(QUALARO_Direction.TOP_RIGHT)) {
				ret = _perimeterPieces[QUALARO_Direction.TOP_RIGHT] ?? _presenter.GetPieceByPosition(_row - 1, _column + 1);
			} else if (direction.Equals(QUALARO_Direction.RIGHT)) {
				ret = _perimeterPieces[QUALARO_Direction.RIGHT] ?? _presenter.GetPieceByPosition(_row, _column + 1);
			} else if (direction.Equals(QUALARO_Direction.BOTTOM_RIGHT)) {
				ret = _perimeterPieces[QUALARO_Direction.BOTTOM_RIGHT] ?? _presenter.GetPieceByPosition(_row + 1, _column + 1);
			} else if (direction.Equals(QUALARO_Direction.BOTTOM)) {
				ret = _perimeterPieces[QUALARO_Direction.BOTTOM] ?? _presenter.GetPieceByPosition(_row + 1, _column);
			} else if (direction.Equals(QUALARO_Direction.BOTTOM_LEFT)) {
				ret = _perimeterPieces[QUALARO_Direction.BOTTOM_LEFT] ?? _presenter.GetPieceByPosition(_row + 1, _column - 1);
			} else if (direction.Equals(QUALARO_Direction.LEFT)) {
				ret = _perimeterPieces[QUALARO_Direction.LEFT] ?? _presenter.GetPieceByPosition(_row, _column - 1);
			} else if (direction.Equals(QUALARO_Direction.TOP_LEFT)) {
				ret = _perimeterPieces[QUALARO_Direction.TOP_LEFT] ?? _presenter.GetPieceByPosition(_row - 1, _column - 1);
			}

			return ret;
		}

		/// <summary>
		/// Always returns four entries in TOP, RIGHT, BOTTOM, LEFT order. Missing neighbours appear
		/// as null.
		/// </summary>
		public List<PuzzlePiece> GetPerimeter4Pieces()
		{
			List<PuzzlePiece> ret = new List<PuzzlePiece>();
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.TOP));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.RIGHT));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.BOTTOM));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.LEFT));
			return ret;
		}
		
		/// <summary>
		/// Eight entries clockwise from TOP, with null for missing neighbours.
		/// </summary>
		public List<PuzzlePiece> GetPerimeter8Pieces()
		{
			List<PuzzlePiece> ret = new List<PuzzlePiece>();
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.TOP));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.TOP_RIGHT));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.RIGHT));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.BOTTOM_RIGHT));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.BOTTOM));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.BOTTOM_LEFT));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.LEFT));
			ret.Add(GetPerimeterPieceByDirection(QUALARO_Direction.TOP_LEFT));
			return ret;
		}
		
		// -- public method --
		override public void OnUpdate(float delta)
		{
			// The base update runs first, then any lingering special view is cleared without
			// animation before the state machine runs.
			base.OnUpdate(delta);

			if( handler != null && handler.isSpecialNone == false )
			{
				handler.SetSpecialTypeViewNoAnimation( PuzzlePieceSpecialType.NONE, -1, -1, true );
			}
			
			// move
			if (!isMoving || _isStopping) {
				// The speed is reset unless the piece is moving and was not halted on the last
				// pass. _isStopping is then cleared so that this frame's Move can set it again.
				InitTimer();
			}
			_statusCheckBreak = StatusCheckBreak.NONE;
			_isStopping = false;

			// FALL_END is handled before the movement check, and FallEnd returns the piece to WAIT
			// in the same frame.
			if (isFallEnd) {
				FallEnd();
			} else if (isMoving) {
				Move();
			}
			// action (break)
			else if (isBreak) {
				// breakではPieceの位置を決定させる
				if (_nextPositions != null && _moveSequenceNum < _nextPositions.Count) { 
					// A break pins the piece: if a move was still running, the piece takes the
					// point of the step it reached and the move list is cleared.
					UpdatePointWithLastMoveInfo();
					ResetMoveData();
				}

				_breakDelayTimeCount += delta;

				// For example, a delay of 0.25 with 0.1 s frames switches the piece to ACTION on
				// the third update (0.3 ≥ 0.25). A delay of 0 switches on the first update.
				if (_breakDelayTimeCount >= _breakDelay) {
					_status = Status.ACTION;
					_handler.RunActionForBreak();
				}
			}
			
			// The handler is updated every frame, whatever the status.
			if (_handler != null) {
				_handler.OnUpdate(delta);
			}
		}
		
		// handler methods
		virtual protected void OnPressEvent()
		{
			// 対象アイテム使用モード
			if (_presenter.lockFlag) {
				// While the presenter is locked, presses are ignored. OnDragStartEvent, OnDrag and
				// OnClick use the same gate.
				return;
			}
			
			if (_handler == null) {
				return;
			}
			
			if (_presenter.manager.mode == PuzzleManager.Mode.SKILL_ACTION) {
				// スキルアクション中の場合、発動している最中も触れないようにする
				return;
			}
			// Records the press so that a delayed release in item-select mode can tell a new press
			// apart.
			_isPressStart = true;
			_handler.OnPress();
			
		}
		
		virtual protected void OnDragStartEvent()
		{
			// 対象アイテム使用モード
			if (_presenter.lockFlag) {
				return;
			}
			
			if (_handler == null) {
				return;
			}
			
			_handler.OnDragStart();
		}
		
		virtual protected void OnDrag(Vector2 delta)
		{
			// 対象アイテム使用モード
			if (_presenter.lockFlag) {
				return;
			}
			
			if (_handler == null) {
				return;
			}
			
			// The presenter is told about the drag only when the handler accepts it, and it
			// receives the handler's drag direction.
			if (!_handler.OnDrag(delta)) {
				return;
			}
			
			_presenter.OnDragedPiece(this, _handler.dragDirection);
		}
		
		/// <summary>
		/// Unlike press and drag, drag end is not gated by the lock flag, so a drag that started
		/// before the lock can still finish.
		/// </summary>
		virtual protected void OnDragEndEvent()
		{
			if (_handler == null) {
				return;
			}
			
			_handler.OnDragEnd();
		}

		virtual protected void OnReleaseEvent()
		{
			if (_handler == null) {
				return;
			}

			if (_presenter.manager.mode == PuzzleManager.Mode.SKILL_ACTION) {
				// スキルアクション中の場合、発動している最中も触れないようにする
				return;
			}



			// In item-select mode the release is deferred by 0.1 s. A new press in that window
			// sets _isPressStart again, and the deferred release is then dropped.
			if (_presenter.manager.mode == PuzzleManager.Mode.ITEM_SELECT) {
				_isPressStart = false;

				this.StartCoroutine(OnReleaseEventAft());

			}else{

				_isPressStart = false;
				_handler.OnRelease();
			}
			
		}

		IEnumerator OnReleaseEventAft() {


			yield return new WaitForSeconds(0.1f);

			// The release is forwarded only if no press has arrived since it was scheduled.
			if(!_isPressStart){

				_handler.OnRelease();
			}

				
		}

		
		/// <summary>
		/// Gated the same way as a press, apart from the skill-action mode check.
		/// </summary>
		protected void OnClick()
		{
			// 対象アイテム使用モード
			if (_presenter.lockFlag) {
				return;
			}
			
			if (_handler == null) {
				return;
			}
			
			_handler.OnClick();
		}
		
		/// <summary>
		/// Runs once per frame while moving. The position is computed from the current step's start
		/// point, its diff, the elapsed time and the speed; the grid point is committed once the
		/// piece has moved halfway; the step advances when its end is reached. Expects
		/// _nextPositions to be non-null.
		/// </summary>
		public void Move(bool nowbreak = false)
		{
			// With no steps loaded, the piece only resets its speed.
			if (_nextPositions.Count == 0) {
				InitTimer();
				return;
			} else if (_moveStartTime == -1f) {
				_moveStartTime = Time.realtimeSinceStartup;
				return;
			}
			
			if (_moveSequenceNum < _nextPositions.Count) {
				// 移動処理
				var nmi = _nextPositions[_moveSequenceNum];
				// The piece currently bound to the step's target square, if there is one.
				var npiece = nmi.square.myPiece;
				
				// 移動中に下のPieceが止まっていた場合移動を停止する
				if (isFalling && npiece != null) {
					// A falling piece halts behind a target-square piece that is breaking, acting
					// or itself stopped. A chain of stops therefore passes up a column, based on
					// whatever each neighbour's latest Move set.
					if (npiece.isBreak || npiece.isAction || npiece.isStopping) {
						_isStopping = true;
						InitTimer();
						return;
					}
				}
				
				// Constant factor of 1.
				var dspeed = 1f;

				// Offset equals diff × progress (capped at 1 s) × speed. With diffX 100, 0.5 s
				// elapsed and _timer 1.2, deltaX is 60 and nx is prevPosition.x + 60.
				var deltaX = nmi.diffX * moveTimeRate2 * _timer * dspeed;
				var deltaY = nmi.diffY * moveTimeRate2 * _timer * dspeed;
				var nx = nmi.prevPosition.x + deltaX;
				var ny = nmi.prevPosition.y + deltaY;
				
				// PuzzlePieceMoveInfo の position の置くまで進むと次の枠に進む
				if ((nmi.direction.Equals(QUALARO_Direction.TOP) && Mathf.Abs(deltaY) > nmi.diffYHalf) ||
				    (nmi.direction.Equals(QUALARO_Direction.BOTTOM) && Mathf.Abs(deltaY) > nmi.diffYHalf)) {
					// Moving past half of the step commits row and column to the destination
					// early, so lookups during the second half see the new point.
					UpdatePointWithLastMoveInfo();
				} else if ((nmi.direction.Equals(QUALARO_Direction.RIGHT) && Mathf.Abs(deltaX) > nmi.diffXHalf) ||
				           (nmi.direction.Equals(QUALARO_Direction.LEFT) && Mathf.Abs(deltaX) > nmi.diffXHalf)) {
					UpdatePointWithLastMoveInfo();
				}
				
				// Whether this frame finishes the current step.
				var nextToNMI = true;
				
				// 動いてよい範囲を超えている場合設定した位置に飛ばす
				if ((nmi.direction.Equals(QUALARO_Direction.TOP) && ny >= nmi.position.y) ||
				    (nmi.direction.Equals(QUALARO_Direction.BOTTOM) && ny <= nmi.position.y) ||
				    (nmi.direction.Equals(QUALARO_Direction.RIGHT) && nx >= nmi.position.x) ||
				    (nmi.direction.Equals(QUALARO_Direction.LEFT) && nx <= nmi.position.x)) {
					// An overshoot snaps the piece exactly onto the step target and commits the
					// point.
					nx = nmi.position.x;
					ny = nmi.position.y;
					UpdatePointWithLastMoveInfo();
				} else if ((nmi.direction.Equals(QUALARO_Direction.TOP) && ny + deltaY * 2 >= nmi.position.y) ||
				           (nmi.direction.Equals(QUALARO_Direction.BOTTOM) && ny + deltaY * 2 <= nmi.position.y)) {
					// EndMoveの条件
					var np = GetPerimeterPieceByDirection(QUALARO_Direction.BOTTOM);
					// When a vertical move is within two more deltas of its target, it snaps there
					// only if the piece below has finished falling. Otherwise it holds at the
					// computed position.
					if (np != null && np.isFallEnd) {
						nx = nmi.position.x;
						ny = nmi.position.y;
						UpdatePointWithLastMoveInfo();
					} else {
						// 1フレーム前の位置で止める
						nextToNMI = false;
					}
				} else {
					// 1フレーム前の位置で止める
					nextToNMI = false;
				}
				
				// 位置を設定する
				QUALARO_GOUtil.SetPosition(gameObject, nx, ny);
				
				// 次の移動へ
				if (nextToNMI) {
					// The last step sets the matching end status, except when nowbreak is passed,
					// where only the speed resets. FALL_END leads to FallEnd on the next update.
					_moveSequenceNum ++;
					
					if (_moveSequenceNum >= _nextPositions.Count) {
						// Move終了
						if(nowbreak){
							InitTimer();
						} else if (isReplacing) {
							InitTimer();
							_status = Status.REPLACE_END;
						} else if (isReturnReplacing) {
							InitTimer();
							_status = Status.RETURN_REPLACE_END;
						} else if (isFalling) {
							_status = Status.FALL_END;
							// A finished fall keeps its increased speed. A step that moves on to
							// the next step, or one that has not yet reached its target, also
							// speeds up by 1.2, up to the cap of 12.
							_timer = AddFallSpeed(_timer);
						}
					} else {
						// To Next NextMoveInfo
						_timer = AddFallSpeed(_timer);
					}
				} else {
					// 移動に時間かかっているときは少しスピード上げる
					_timer = AddFallSpeed(_timer);
				}
			} else {
				// The sequence is past the end because steps were reset or already finished, so
				// the piece only resets its speed.
				InitTimer();
				// 予定移動がない(終わったからリセットした)か、キャラクターのEndTimeが終わっているときは移動を終了する
			}
		}
		
		/// <summary>
		/// Keys are taken only when no move is pending, so a move that is chained on a running move
		/// keeps the neighbours from the first start.
		/// </summary>
		private void _SetBeginMovePerimeterPieceKeys()
		{
			// 受け入れてない場合は作り直す
			if (_nextPositions != null && _nextPositions.Count > 0) {
				return;
			}
			
			// Cleared first so that a direction with no neighbour ends up as an empty string and
			// not a stale key.
			_ClearBeginMovePerimeterPieceKeys();
			
			var perimeterPiece = GetPerimeterPieceByDirection(QUALARO_Direction.TOP);
			_beginFallPerimeterPieceKeys[QUALARO_Direction.TOP] = (perimeterPiece != null) ? perimeterPiece.key : string.Empty;
			perimeterPiece = GetPerimeterPieceByDirection(QUALARO_Direction.BOTTOM);
			_beginFallPerimeterPieceKeys[QUALARO_Direction.BOTTOM] = (perimeterPiece != null) ? perimeterPiece.key : string.Empty;
			perimeterPiece = GetPerimeterPieceByDirection(QUALARO_Direction.RIGHT);
			_beginFallPerimeterPieceKeys[QUALARO_Direction.RIGHT] = (perimeterPiece != null) ? perimeterPiece.key : string.Empty;
			perimeterPiece = GetPerimeterPieceByDirection(QUALARO_Direction.LEFT);
			_beginFallPerimeterPieceKeys[QUALARO_Direction.LEFT] = (perimeterPiece != null) ? perimeterPiece.key : string.Empty;
		}
		
		private void _ClearBeginMovePerimeterPieceKeys()
		{
			_beginFallPerimeterPieceKeys[QUALARO_Direction.TOP] = string.Empty;
			_beginFallPerimeterPieceKeys[QUALARO_Direction.BOTTOM] = string.Empty;
			_beginFallPerimeterPieceKeys[QUALARO_Direction.RIGHT] = string.Empty;
			_beginFallPerimeterPieceKeys[QUALARO_Direction.LEFT] = string.Empty;
		}
		
		/// <summary>
		/// The flag lasts only until the next OnUpdate, which clears it.
		/// </summary>
		public void SetBreakStatusDefinite()
		{
			_statusCheckBreak = StatusCheckBreak.DEFINITE;
		}
		
		/// <summary>
		/// Order matters: the simultaneous count is subtracted while the old type is still set, row
		/// 99 parks the piece, then SetWait runs. SetWait is not forced, so it only resets a piece
		/// in an end status. The handler is destroyed last, after it has received its own SetWait.
		/// </summary>
		public virtual void Reset()
		{
			// Starts the tutorial sequence on the manager when an item piece of type 3 is reset
			// and that tutorial step still needs to begin.
			if(isPieceItem && type == 3 && TutorialManager.NeedsBegin(TutorialManager.Sequence.PUZZLE_TARGET_ITEM3) ) {
				_presenter.manager.tutoItem3Flag = true;
				_presenter.manager.StartCoroutine( _presenter.manager.OnTutorialSequenceEvent() );

			}

			gameObject.layer = LayerMask.NameToLayer("SceneOnUILayer");

			// Item pieces are left out of the simultaneous count on reset.
			if (!isPieceItem) {
				_presenter.puzzleData.SubSimultaneousCount(pieceType, type);
			}
			
			ResetSquareRef();
			_row = 99;	// 表示しないところということで適当に置く
			_showingHint = false;
			_countCheckChain = 0;
			// DEFAULT with type -1 is the reset marker that SetChangeSpecialPiece tests for.
			pieceType = PuzzleBlockData.PieceType.DEFAULT;
			type = -1;
			_isRunEffectBreaking = false;

			isScoreEffect =0;
			isScoreAdded = false;
			
			// 初期化するといつの間にかActionが変わっている等が発生するため 再宣言時に初期化するようにした
			SetWait();

			// 見た目クリア
			if (_handler != null) {
				_handler.Destroy();
				_handler = null;
			}
		}
		
		/// <summary>
		/// The list is cleared in place, and _SetNextPosition stores the caller's list itself, so
		/// clearing also empties the list object that the caller passed in.
		/// </summary>
		public void ResetMoveData()
		{
			_lastPointUpdatedSequenceNum = -1;
			
			if (_nextPositions != null) {
				_nextPositions.Clear();
				_nextPositions.Capacity = 0;
			}
		}
		
		private void _SetNextPosition(List<PuzzlePieceMoveInfo> nextPositions)
		{
			// Read before the status is overwritten below, so it reflects whether the piece was
			// already falling.
			var isFallCharge = isFalling || isFallEnd;
	
			// startMove直前にresetするためにここでやると、startMove内で変になる 残念だめだこれ
			_handler.ResetDrag();
			// Must run before ResetMoveData, because it takes neighbour keys only while the old
			// list is null or empty.
			_SetBeginMovePerimeterPieceKeys();
			ResetMoveData();
			
			_nextPositions = nextPositions;
			_moveSequenceNum = 0;
			
			_lastPointUpdatedSequenceNum = -1;
			
			// The first step's move type sets the status: FALL gives FALLING, RETURN gives
			// RETURN_REPLACING, and anything else gives REPLACING. An empty list throws here.
			_status = 
				(_nextPositions[0].type.Equals(PuzzlePieceMoveInfo.MoveType.FALL)) ? Status.FALLING :
				(_nextPositions[0].type.Equals(PuzzlePieceMoveInfo.MoveType.RETURN)) ? Status.RETURN_REPLACING :
				Status.REPLACING;
			
			// A piece that was already falling keeps its speed. Replace moves restart at 1.0. A
			// fresh fall keeps whatever speed the piece had.
			if (isFallCharge) {
				// 既に落下判定に入っているものは動かさない
			} else if (_status == Status.REPLACING || _status == Status.RETURN_REPLACING) {
				InitTimer(1.0f);
			}
		}
		
		public virtual void SetWait(bool force = false)
		{
			// Without force, only ACTION_END or a move-end status can return to WAIT. In any other
			// status the call does nothing.
			if (!isActionEnd && !isMoveEnd && !force) {
				return;
			}
			
			_status = Status.WAIT;
			_statusBeforeBreak = Status.WAIT;
			_moveSequenceNum = -1;
			_actionId = -1;
			// The break type resets to CHAIN, not NONE, while the second break type resets to
			// NONE.
			_breakType = PuzzleDefine.BreakType.CHAIN;
			_breakType2 = PuzzleDefine.BreakType.NONE;
			_breakScore = 0;
			_changeSpecialScore = 0;
			_changeSpecialScoreEnd = false;
			_breakDelay = 0f;
			_statusCheckBreak = StatusCheckBreak.NONE;
			ResetMoveData();
			
			if (_handler != null) _handler.SetWait();
		}
		
		public void SetDragMove(List<PuzzlePieceMoveInfo> nextPositions)
		{
			// Stamping the start time now lets the first Move call move the piece straight away.
			// SetFall clears the time instead, which costs one frame.
			_moveStartTime = Time.realtimeSinceStartup;
			_SetNextPosition(nextPositions);
		}
		
		public void SetDragReturnMove(List<PuzzlePieceMoveInfo> nextPositions)
		{
			_moveStartTime = Time.realtimeSinceStartup;
			_SetNextPosition(nextPositions);
		}
		
		public bool CanFall()
		{
			if (_handler == null) {
				return false;
			}

			// A piece can fall only while its status is WAIT, FALLING, FALL_END, FALLING_OUTSIDE,
			// FALL_OUTSIDE_END or NONE, and only if it has a handler.
			if (isReplacing || isReplaceEnd || isReturnReplacing || isReturnReplaceEnd || isBreak || isAction || isActionEnd) {
				return false;
			}
			
			return true;
		}
		
		public void SetFall(List<PuzzlePieceMoveInfo> nextPositions)
		{
			// A new fall restarts its clock on the first Move call.
			InitStartTime();
			_SetNextPosition(nextPositions);
		}
		
		public void FallEnd()
		{
			_handler.OnFalled();
			InitTimer();
			// SetWait succeeds here because FALL_END is a move-end status.
			SetWait();
		}
		
		public bool CanBreak()
		{
			if (_handler == null) {
				return false;
			}
			
			if (isBreak || isAction || isActionEnd) {
				return false;
			}

			// A true modeSub on the manager blocks every break.
			if (_presenter.manager.modeSub) {
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Returns false and leaves the status unchanged when the piece cannot break, or when the
		/// handler or the square refuses the break type. On success the piece enters BREAK with the
		/// given delay and records its previous status.
		/// </summary>
		public bool SetBreak(long breakId, PuzzleDefine.BreakType breakType, float delay = 0f)
		{

			// ブレイクアクション中に再度ブレイクタイプがかかってきた場合共存できるかどうかを見る
			if (_actionId != -1) {
				// A piece that is already in a break action keeps a second type: the incoming type
				// if it cannot break again, otherwise its current type. That value stays even when
				// the break is refused below.
				if (!CanBreak()) {
					_breakType2 = breakType;
					/* #top 他のタイプと共存できるケースが2種類ある
					 */
				} else {
					/* #top 片方終わって終了する場合のために退避しておく
					 */
					_breakType2 = _breakType;
				}
			}
			
			// それでもブレイクできない場合はこの先に進めない
			if (!CanBreak()) {
				return false;
			}

			// set break
			var prevStatus = _status;
			// The status is set before the vetoes so that the handler and the square see BREAK. On
			// refusal the status is restored, while the break type falls back to CHAIN and not to
			// its previous value.
			_actionId = breakId;
			_breakType = breakType;
			_status = Status.BREAK;
			// _statusBeforeBreak をここで設定すると前のstatusのまま止まる可能性がある
			// CanBreakをしていても A action -> Bがある時のbで設定されるstatusはWaitになってしまう
			
			// delay
			_breakDelay = delay;
			_breakDelayTimeCount = 0f;
			
			// Handler
			if (!_handler.SetBreak(breakType) || !mySquare.CanBreak(breakType)) {
				_actionId = -1;
				_breakType = PuzzleDefine.BreakType.CHAIN;
				_breakDelay = 0f;
				_status = prevStatus;
				return false;
			}
			
			//Stchange 先にspecial poketon 板とかあるとchangeがうまくいかん
			_statusBeforeBreak = prevStatus;

			return true;
		}
		
		public void SetBreakPiece()
		{
			// A piece whose colour matches the main or sub character kind spawns a skill glitter
			// in slot 0 or 1. The glitter's callback adds one skill point to that slot and
			// refreshes the display. The _mySquare field is read directly, so no lazy square
			// lookup happens.
			if ( colorType == _presenter.mainCharaKind && _mySquare != null ) {
				_presenter.manager.effectPresenter.SetSkillGlitter(
					colorType,
					_mySquare.position,
					0,
					(() => { _presenter.manager.AddSkillValue( 1, 0 ); _presenter.manager.achivementPresenter.UpdateSkillDisplay(); } ),
					0
				);
			}
			
			if ( colorType == _presenter.subCharaKind && _mySquare != null ) {
				_presenter.manager.effectPresenter.SetSkillGlitter(
					colorType,
					_mySquare.position,
					1,
					(() => { _presenter.manager.AddSkillValue( 1, 1 ); _presenter.manager.achivementPresenter.UpdateSkillDisplay(); } ),
					1
				);
			}
		}

		public bool SetChangeSpecialPiece()
		{
			// A typed piece reports progress for its current type. A piece already reset to
			// DEFAULT with type -1 reports its previous type, typeBef, and the glitter checks use
			// that type too. The method returns true in every case.
			if (pieceType != PuzzleBlockData.PieceType.DEFAULT || type != -1) {
				presenter.manager.puzzleData.UpdateProgressValue((int)pieceType, type);
				
				if ( colorType == _presenter.mainCharaKind ) {
					_presenter.manager.effectPresenter.SetSkillGlitter(
						colorType,
						mySquare.position,
						0,
						(() => { _presenter.manager.AddSkillValue( 1, 0 ); _presenter.manager.achivementPresenter.UpdateSkillDisplay(); } ),
						0
					);
				}
				
				if ( colorType == _presenter.subCharaKind ) {
					_presenter.manager.effectPresenter.SetSkillGlitter(
						colorType,
						mySquare.position,
						1,
						(() => { _presenter.manager.AddSkillValue( 1, 1 ); _presenter.manager.achivementPresenter.UpdateSkillDisplay(); } ),
						1
					);
				}
				
			} else {

				// 元に戻す場合は飛んでたやつを足す
				presenter.manager.puzzleData.UpdateProgressValue((int)pieceType, typeBef);
				
				if ( typeBef == _presenter.mainCharaKind ) {
					_presenter.manager.effectPresenter.SetSkillGlitter(
						typeBef,
						mySquare.position,
						0,
						(() => { _presenter.manager.AddSkillValue( 1, 0 ); _presenter.manager.achivementPresenter.UpdateSkillDisplay(); } ),
						0
					);
				}
				
				if ( typeBef == _presenter.subCharaKind ) {
					_presenter.manager.effectPresenter.SetSkillGlitter(
						typeBef,
						mySquare.position,
						1,
						(() => { _presenter.manager.AddSkillValue( 1, 1 ); _presenter.manager.achivementPresenter.UpdateSkillDisplay(); } ),
						1
					);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Only normal pieces whose square is not fixed take part in chain checks.
		/// </summary>
		public bool NeedsCheckChain()
		{
			// 変えちゃった後はcheckChinを外す
			if (!isPieceNormal || isFiexed) {
				return false;
			}
			return true;
		}
		
		public void BeginCheckChain()
		{
			_countCheckChain ++;
		}
		
		public void RunActionForSpecialEffect(Action<PuzzlePiece> callback)
		{
		}

		
		
		public virtual void OnBreakFinished()
		{
			_status = Status.ACTION_END;
		}

		public void HintEnable(bool value, bool showHintMovieClip = true)
		{
			// 変更がなければスルー
			if (_showingHint == value) {
				// Repeated calls with the same value do nothing.
				return;
			}
			
			_showingHint = value;
			
			// スプライトのhintエフェクトの制御
			if (_showingHint) {

				// When a hint clip already exists or the caller asks for no clip, nothing is
				// spawned; a fixed piece only plays its skill-select animation.
				if (hintMovieClip != null || !showHintMovieClip) {
					// SkillSelect piece
					if(isFiexed){
						PlayAnimation( "block_skill_selects" );
					}
					return;
				}

				hintMovieClip = PuzzleHintFactory.Spawn(this);

			} else if (hintMovieClip != null) {

				// Hiding despawns the clip when there is one. Only when there is no clip does a
				// fixed piece go back to "idling".
				PuzzleHintFactory.Despawn(hintMovieClip);
				hintMovieClip = null;

			} else if (isFiexed) {

				PlayAnimation( "idling" );

			}
		}

		// target items
		public void FallOutside()
		{
			// The piece jumps 175 units down at once, then tweens down by one square height over
			// 0.2 s and plays "out" when the tween ends. Depth 9999 and the fore layer draw it
			// above the board.
			var pos = new Vector3(transform.localPosition.x, transform.localPosition.y - 175f);
			_status = Status.FALLING_OUTSIDE;

			GetComponent<QUALARO_MCBRenderer>().depth = 9999;
			transform.localPosition = pos;
			gameObject.layer = LayerMask.NameToLayer("SceneOnUIFore");
			QUALARO_Action.MoveTo(gameObject, 0.2f, pos, new Vector3(pos.x, pos.y - mySquare.height, pos.z), 0f, ((target) => {
				PlayAnimation("out");
			}));
			AppSound.PlaySE(AppSound.SEType.PzlUGetTarget);
		}

		/// <summary>
		/// Marks the end of an outside fall; nothing in this class calls it.
		/// </summary>
		public void OnFallOutsideFinished()
		{
			_status = Status.FALL_OUTSIDE_END;
		}

		public void SetNone()
		{

			_status = Status.NONE;
		}

		virtual protected void _SetSpriteColor(Color color, float alpha = 1f)
		{
			
		}

		public void LogMoveInfo()
		{
		}

		/// <summary>
		/// The coroutine runs on this component, so Unity stops it if the GameObject is deactivated
		/// or destroyed first.
		/// </summary>
		public void BreakPieceByChangePiece()
		{
			StartCoroutine(BreakPieceByChainPieceInvoke());
		}

		/// <summary>
		/// 未破壊であれば破壊
		/// 既に待機していた場合のエラー回避
		/// </summary>
		/// <returns>The piece by chain piece invoke.</returns>
		public IEnumerator BreakPieceByChainPieceInvoke()
		{
			// After 0.5 s the presenter breaks the piece only if the piece is still in WAIT, so a
			// piece that became busy in the meantime is skipped.
			yield return new WaitForSeconds(0.5f);

			if (status == Status.WAIT)
			{
				_presenter.BreakPieceByChangePiece(this);
			}

			yield return null;
		}
		
		
	}
}
