/*
 * Base presenter for the puzzle screen that holds a manager, a view and local puzzle data, along
 * with protected flags for subclasses. Most of these are readable through public properties.
 * Assigning the view runs the overridable OnViewSetted hook. The default Setup, OnUpdate and
 * OnFixedUpdate do nothing beyond Setup returning true.
 */
using Qualaro.Unity.Interface;
using System;
using App.Common.Data;

namespace App.Puzzle.Main
{
    public class PuzzlePresenter : QUALARO_IUpdatable
    {
        /// <summary>管理クラス</summary>
		protected PuzzleManager _manager;

        /// <summary>ビュー</summary>
        protected PuzzleContainer _view;
        public PuzzleContainer view
        {
            get { return _view; }
            set
            {
                // The field is stored before the hook runs, so an OnViewSetted override already
                // sees the new view.
                _view = value;
                OnViewSetted();
            }
        }

        protected bool _endFlag;

        protected App.Common.Data.PuzzleLocalData _puzzleData;
        public PuzzleManager manager
        {
            get { return _manager; }
        }

        public App.Common.Data.PuzzleLocalData puzzleData
        {
            get { return _puzzleData; }
        }

        protected bool _completeFlag;

        protected bool _actingFlag;

        public bool isActing { get { return _actingFlag; } }

        /// <summary>動作フラグ</summary>
        protected bool _lock;
        /// <summary>
        /// Unlike isActing, this flag can also be written from outside.
        /// </summary>
        public bool lockFlag
        {
            get { return _lock; }
            set { _lock = value; }
        }

        public virtual void OnViewSetted()
        {
        }

        /// <summary>マネージャの登録とイベントの受信</summary>
        /// <param name="manager">パズルマネージャー</param>
        public virtual void RegisterManagerAndRecieveEvents(PuzzleManager manager)
        {
            // Only the reference is stored here and no events are registered. Overrides that skip
            // this call leave manager null unless they assign _manager themselves.
            _manager = manager;
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        public virtual Boolean Setup()
        {
            // By default, setup always reports success.
            return true;
        }

        /// <summary>毎フレーム呼ばれる処理</summary>
        /// <param name="delta">Time.deltaTime</param>
        public virtual void OnUpdate(float delta)
        { }

        public virtual void OnFixedUpdate(float delta)
        { }
    }
}
