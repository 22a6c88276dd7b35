// Stands in for UniRx's PresenterBase: a tree of presenters in which every child initializes before its parent.
using UnityEngine;

namespace UniRx
{
	/// <summary>
	/// Awake wires the tree (children learn their parent, then OnAwake). The first Start anywhere in the tree starts
	/// at the root: BeforeInitialize runs from the root down (a parent may PropagateArgument to its children there),
	/// then Initialize runs from the leaves up, each parent after all of its children.
	/// </summary>
	public abstract class PresenterBase<T> : MonoBehaviour, IPresenter
	{
		protected static readonly IPresenter[] EmptyChildren = new IPresenter[0];

		IPresenter parent;
		IPresenter[] children;
		int initializedChildren;
		bool awoken;
		bool started;
		T argument;

		public IPresenter Parent { get { return parent; } }

		protected abstract IPresenter[] Children { get; }
		protected abstract void BeforeInitialize(T argument);
		protected abstract void Initialize(T argument);
		protected virtual void OnAwake() { }

		public void PropagateArgument(T argument)
		{
			this.argument = argument;
		}

		/// <summary>Runs the whole sequence now, for a presenter made by code.</summary>
		public virtual void ForceInitialize(T argument)
		{
			Awake();
			PropagateArgument(argument);
			Start();
		}

		protected void Awake()
		{
			if (awoken) return;
			awoken = true;
			children = Children ?? EmptyChildren;
			foreach (var child in children)
			{
				child.RegisterParent(this);
				child.Awake();
			}
			OnAwake();
		}

		protected void Start()
		{
			if (started) return;
			IPresenter root = this;
			while (root.Parent != null) root = root.Parent;
			root.StartCapturePhase();
		}

		void IPresenter.Awake() { Awake(); }

		void IPresenter.RegisterParent(IPresenter parent)
		{
			this.parent = parent;
		}

		void IPresenter.StartCapturePhase()
		{
			if (started) return;
			started = true;
			Awake();
			BeforeInitialize(argument);
			if (children.Length == 0) InitializeSelf();
			else foreach (var child in children) child.StartCapturePhase();
		}

		void IPresenter.InitializeCore()
		{
			if (++initializedChildren == children.Length) InitializeSelf();
		}

		void InitializeSelf()
		{
			Initialize(argument);
			if (parent != null) parent.InitializeCore();
		}
	}

	public abstract class PresenterBase : PresenterBase<Unit>
	{
		protected sealed override void BeforeInitialize(Unit argument) { BeforeInitialize(); }
		protected override void Initialize(Unit argument) { Initialize(); }
		protected abstract void BeforeInitialize();
		protected abstract void Initialize();
	}
}
