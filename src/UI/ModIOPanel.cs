/*
 * A panel that walks the player through mod.io sign-in and opens the mod.io browser, driven by a
 * small state machine. UI events become Actions passed to InjectAction. TryTransition maps the
 * state and action pair to a next state, and Leave and Enter hide and show the matching sub-panel.
 * An action with no transition falls through to ActOn, which may hide the panel.
 * SetInitializationMethod must be called before each show, because OnBeginShow picks the starting
 * state from it and then resets it. The background animates to the visible sub-panel's height,
 * then a fade-in plays, and contents become interactive only once the fade has ended.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using ModIO;
using ModIO.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class ModIOPanel : UIPanel
{
	/// <summary>
	/// States of the sign-in flow. None is used only while the machine is stopped.
	/// </summary>
	private enum State
	{
		None,
		AuthMethodChoice,
		EulaAgreement_Email,
		EulaAgreement_Steam,
		EmailAuth,
		SteamAuth,
		Authentified,
		Browser
	}

	/// <summary>
	/// Inputs to the state machine, raised by sub-panel events, the close button, the browser quit
	/// button and server failures.
	/// </summary>
	private enum Action
	{
		None,
		AuthMethod_Email,
		AuthMethod_Steam,
		TermsOfUse_Agree,
		TermsOfUse_Declined,
		AuthSuccess,
		GoToBrowser,
		Back,
		Quit,
		Error
	}

	/// <summary>
	/// Chooses the starting state on the next show; Invalid starts no state at all.
	/// </summary>
	public enum InitializationMethod
	{
		Invalid,
		Login,
		Browser
	}

	private State currentState;

	private State previousState;

	[SerializeField]
	private UITransform background;

	[SerializeField]
	private UIAnimatorComponent fadeInAnimator;

	[SerializeField]
	private FuzzyFloatAnimator backgroundHeightAnimator = new FuzzyFloatAnimator();

	[SerializeField]
	private UIButton closeButton;

	[SerializeField]
	private UITransform allContentsGroup;

	/// <summary>
	/// The four sub-panels whose visibility and size drive the background height. Their order sets
	/// the search order of IndexOfVisibleContent.
	/// </summary>
	[NonSerialized]
	private UITransform[] allContents;

	[SerializeField]
	private ModIOPanel_AuthentificationMethod authentificationMethod;

	[SerializeField]
	private ModIOPanel_TermsOfUse termsOfUse;

	[SerializeField]
	private ModIOPanel_EmailAuthentification emailAuthentification;

	/// <summary>
	/// Created in code and given no panel. The SteamAuth state only starts and cancels a request
	/// through it.
	/// </summary>
	[NonSerialized]
	private ModIOPanel_SteamAuthentification steamAuthentification = new ModIOPanel_SteamAuthentification();

	[SerializeField]
	private ModIOPanel_Authentified authentificated;

	[SerializeField]
	private ModIOPanel_ErrorPanel errorPanel;

	[Header("Browser")]
	[SerializeField]
	private string modIoBrowserResourcesPath;

	[NonSerialized]
	private GameObject modIoBrowser;

	[NonSerialized]
	private ModIOBrowser_QuitButtonListener modIoBrowserQuitButton;

	private IModdingMenu moddingMenu;

	private InitializationMethod initializationMethod;

	/// <summary>
	/// True only when PostLoad instantiated the prefab and found its quit listener. Entering
	/// Authentified uses this to show or hide the browser button.
	/// </summary>
	public bool IsModIOBrowserAvailable
	{
		get
		{
			if (modIoBrowser != null)
			{
				return modIoBrowserQuitButton != null;
			}
			return false;
		}
	}

	private float BackgroundHeight
	{
		get
		{
			return background.Height;
		}
		set
		{
			background.Height = value;
		}
	}

	public void SetInitializationMethod(InitializationMethod method)
	{
		initializationMethod = method;
	}

	public bool CatchInputEvent(ref InputEvent inputEvent)
	{
		// An exit event is consumed only if Back is handled. Example: in EmailAuth it moves back
		// to EulaAgreement_Email, and in AuthMethodChoice ActOn hides the panel.
		if (inputEvent.IsExitEvent() && InjectAction(Action.Back))
		{
			return true;
		}
		return false;
	}

	private void StartStateMachine(State startingState)
	{
		currentState = startingState;
		previousState = State.None;
		Enter(currentState, Action.None, State.None);
	}

	private void StopStateMachine()
	{
		// Runs Leave on the current state so that its sub-panel is hidden, or the Steam request
		// cancelled, before the state resets to None.
		Leave(currentState, Action.None, State.None);
		currentState = State.None;
		previousState = State.None;
	}

	private bool InjectAction(Action action)
	{
		State nextState = State.None;
		// A transition takes priority over ActOn. Quit never has a transition, so it always
		// reaches ActOn and hides the panel.
		if (TryTransition(action, out nextState))
		{
			// The order is Leave, then the state update, then Enter, so Enter receives the new
			// state and the state just left.
			Leave(currentState, action, nextState);
			previousState = currentState;
			currentState = nextState;
			Enter(currentState, action, previousState);
			return true;
		}
		return ActOn(currentState, action);
	}

	private bool TryTransition(Action action, out State nextState)
	{
		// The default is the current state, so any pair not listed returns false. Example:
		// EmailAuth with Error stays in EmailAuth, and ActOn then returns false.
		nextState = currentState;
		switch (currentState)
		{
		case State.AuthMethodChoice:
			switch (action)
			{
			case Action.AuthMethod_Email:
				nextState = State.EulaAgreement_Email;
				break;
			case Action.AuthMethod_Steam:
				nextState = State.EulaAgreement_Steam;
				break;
			}
			break;
		case State.EulaAgreement_Email:
			switch (action)
			{
			case Action.TermsOfUse_Agree:
				nextState = State.EmailAuth;
				break;
			case Action.TermsOfUse_Declined:
				nextState = State.AuthMethodChoice;
				break;
			case Action.Back:
			case Action.Error:
				nextState = State.AuthMethodChoice;
				break;
			}
			break;
		case State.EulaAgreement_Steam:
			switch (action)
			{
			case Action.TermsOfUse_Agree:
				nextState = State.SteamAuth;
				break;
			case Action.TermsOfUse_Declined:
				nextState = State.AuthMethodChoice;
				break;
			case Action.Back:
			case Action.Error:
				nextState = State.AuthMethodChoice;
				break;
			}
			break;
		case State.EmailAuth:
			switch (action)
			{
			case Action.AuthSuccess:
				nextState = State.Authentified;
				break;
			case Action.Back:
				nextState = State.EulaAgreement_Email;
				break;
			}
			break;
		case State.SteamAuth:
			switch (action)
			{
			case Action.AuthSuccess:
				nextState = State.Authentified;
				break;
			case Action.Back:
				nextState = State.EulaAgreement_Steam;
				break;
			case Action.Error:
				nextState = State.AuthMethodChoice;
				break;
			}
			break;
		case State.Authentified:
			if (action == Action.GoToBrowser)
			{
				nextState = State.Browser;
			}
			break;
		}
		return nextState != currentState;
	}

	private void Enter(State currentState, Action action, State previousState)
	{
		switch (currentState)
		{
		case State.AuthMethodChoice:
			authentificationMethod.Show(false);
			break;
		case State.EulaAgreement_Email:
			termsOfUse.SetExternalAuthenticationProvider(ExternalAuthenticationProvider.Email);
			termsOfUse.Show(false);
			break;
		case State.EulaAgreement_Steam:
			termsOfUse.SetExternalAuthenticationProvider(ExternalAuthenticationProvider.Steam);
			termsOfUse.Show(false);
			break;
		case State.EmailAuth:
			emailAuthentification.Show(false);
			break;
		case State.SteamAuth:
			// This state shows no panel. It starts the request and waits for the
			// AuthentificationSuccess event.
			steamAuthentification.RequestAuthentification();
			break;
		case State.Authentified:
			authentificated.SetBrowserButtonVisible(IsModIOBrowserAvailable);
			authentificated.Show(false);
			break;
		case State.Browser:
			SetModIOBrowserVisible(true);
			break;
		}
	}

	private void Leave(State currentState, Action action, State nextState)
	{
		switch (currentState)
		{
		case State.AuthMethodChoice:
			authentificationMethod.Hide(true);
			break;
		case State.EulaAgreement_Email:
		case State.EulaAgreement_Steam:
			termsOfUse.Hide(true);
			break;
		case State.EmailAuth:
			emailAuthentification.Hide(true);
			break;
		case State.SteamAuth:
			steamAuthentification.CancelAuthentificationIFN();
			break;
		case State.Authentified:
			authentificated.Hide(true);
			break;
		case State.Browser:
			SetModIOBrowserVisible(false);
			break;
		}
	}

	/// <summary>
	/// Quit hides the panel from any state. Back hides it only from AuthMethodChoice, Authentified
	/// and Browser, the states that have no Back transition. The return value tells whether the
	/// action was handled.
	/// </summary>
	private bool ActOn(State currentState, Action action)
	{
		if (action == Action.Quit)
		{
			Hide(false);
			return true;
		}
		if (currentState == State.AuthMethodChoice || currentState == State.Authentified || currentState == State.Browser)
		{
			if (action == Action.Back)
			{
				Hide(false);
				return true;
			}
		}
		return false;
	}

	public IEnumerator PostLoad(IModdingMenu moddingMenu)
	{
		this.moddingMenu = moddingMenu;
		// The browser is instantiated only once; later calls reuse it and only subscribe again.
		if (modIoBrowser == null)
		{
			if (string.IsNullOrEmpty(modIoBrowserResourcesPath))
			{
				Diagnostics.LogWarning("Missing ResourcesPath to ModIO Browser prefab");
				// Leaving here keeps modIoBrowser null, so IsModIOBrowserAvailable stays false and
				// the browser button stays hidden.
				yield break;
			}
			GameObject prefab = Resources.Load<GameObject>(modIoBrowserResourcesPath);
			if (prefab == null)
			{
				Diagnostics.LogWarning("Invalid ResourcesPath '" + modIoBrowserResourcesPath + "' to ModIO Browser prefab");
				yield break;
			}
			// The browser is parented under this panel's transform.
			modIoBrowser = UnityEngine.Object.Instantiate(prefab, base.transform);
			modIoBrowserQuitButton = modIoBrowser.GetComponentInChildren<ModIOBrowser_QuitButtonListener>();
		}
		if (modIoBrowserQuitButton != null)
		{
			modIoBrowserQuitButton.CloseBrowserRequested += ModIoBrowserQuitButton_CloseBrowserRequested;
		}
		else
		{
			Diagnostics.LogError("Expecting 'ModIOBrowser_QuitButtonListener' component in ModIO Browser prefab");
		}
	}

	public void PreUnload()
	{
		if (modIoBrowserQuitButton != null)
		{
			modIoBrowserQuitButton.CloseBrowserRequested -= ModIoBrowserQuitButton_CloseBrowserRequested;
		}
		moddingMenu = null;
	}

	protected override void Load()
	{
		// Sub-panels load before base.Load, and before LoadContents reads their UITransforms.
		authentificationMethod.LoadIfNecessary();
		termsOfUse.LoadIfNecessary();
		emailAuthentification.LoadIfNecessary();
		authentificated.LoadIfNecessary();
		closeButton.LoadIfNecessary();
		fadeInAnimator.LoadIfNecessary();
		allContentsGroup.LoadIfNecessary();
		base.Load();
		LoadContents();
		authentificationMethod.MethodChosen += AuthentificationMethod_MethodChosen;
		termsOfUse.Agreed += TermsOfUse_Agreed;
		termsOfUse.Declined += TermsOfUse_Declined;
		emailAuthentification.AuthentificationSuccess += Authentification_AuthentificationSuccess;
		steamAuthentification.AuthentificationSuccess += Authentification_AuthentificationSuccess;
		authentificated.BackToModdingMenuRequested += Authentificated_BackToModdingMenuRequested;
		fadeInAnimator.InProgressChange += FadeInAnimator_InProgressChange;
		// The animator reads and writes the background height through these two delegates.
		backgroundHeightAnimator.Load(() => BackgroundHeight, delegate(float v)
		{
			BackgroundHeight = v;
		});
		backgroundHeightAnimator.Complete += BackgroundHeightAnimator_Complete;
		closeButton.LeftClick += CloseButton_LeftClick;
	}

	protected override void Unload()
	{
		closeButton.LeftClick -= CloseButton_LeftClick;
		backgroundHeightAnimator.Complete -= BackgroundHeightAnimator_Complete;
		backgroundHeightAnimator.Unload();
		fadeInAnimator.InProgressChange -= FadeInAnimator_InProgressChange;
		authentificationMethod.MethodChosen -= AuthentificationMethod_MethodChosen;
		termsOfUse.Agreed -= TermsOfUse_Agreed;
		termsOfUse.Declined -= TermsOfUse_Declined;
		emailAuthentification.AuthentificationSuccess -= Authentification_AuthentificationSuccess;
		steamAuthentification.AuthentificationSuccess -= Authentification_AuthentificationSuccess;
		authentificated.BackToModdingMenuRequested -= Authentificated_BackToModdingMenuRequested;
		UnloadContents();
		base.Unload();
	}

	protected override void OnBeginShow(bool instant)
	{
		base.OnBeginShow(instant);
		// Login starts at the method choice and snaps the background to that panel's height.
		// Browser enters the Browser state directly, which activates the browser.
		switch (initializationMethod)
		{
		case InitializationMethod.Login:
			StartStateMachine(State.AuthMethodChoice);
			RefreshBackgroundHeight(instant: true);
			break;
		case InitializationMethod.Browser:
			StartStateMachine(State.Browser);
			break;
		}
		// Reset so that the next show starts no state unless SetInitializationMethod is called
		// again.
		initializationMethod = InitializationMethod.Invalid;
		// Server status is watched only while the panel is shown; OnBeginHide unsubscribes.
		ModIOUtility.ServerStatusChanged += ModIOUtility_ServerStatusChanged;
	}

	protected override void OnBeginHide(bool instant)
	{
		base.OnBeginHide(instant);
		ModIOUtility.ServerStatusChanged -= ModIOUtility_ServerStatusChanged;
		errorPanel.Hide(instant: false);
		// If the browser is active it is hidden, which restores the UI. The state machine is
		// stopped afterwards.
		if (modIoBrowser != null && modIoBrowser.activeSelf)
		{
			SetModIOBrowserVisible(false);
		}
		StopStateMachine();
	}

	protected override void SpecificUpdate()
	{
		base.SpecificUpdate();
		// The height animator is advanced on every update of the panel.
		backgroundHeightAnimator.SpecificUpdate();
	}

	private void LoadContents()
	{
		allContents = new UITransform[4]
		{
			authentificationMethod.UITransform,
			termsOfUse.UITransform,
			emailAuthentification.UITransform,
			authentificated.UITransform
		};
		int contentCount = allContents.Length;
		for (int i = 0; i < contentCount; i++)
		{
			UITransform uITransform = allContents[i];
			uITransform.VisibleGloballyChange += PanelContent_VisibleGloballyChange;
			uITransform.PositionOrSizeChange += PanelContent_PositionOrSizeChanged;
		}
	}

	private void UnloadContents()
	{
		int contentCount = allContents.Length;
		for (int i = 0; i < contentCount; i++)
		{
			UITransform uITransform = allContents[i];
			uITransform.VisibleGloballyChange -= PanelContent_VisibleGloballyChange;
			uITransform.PositionOrSizeChange -= PanelContent_PositionOrSizeChanged;
		}
		allContents = null;
	}

	/// <summary>
	/// Returns the index of the first sub-panel with VisibleSelf set, or -1 if none is visible.
	/// </summary>
	private int IndexOfVisibleContent()
	{
		int contentCount = allContents.Length;
		for (int i = 0; i < contentCount; i++)
		{
			if (allContents[i].VisibleSelf)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Example: the terms panel is visible at 400 while the background is at 300. When not instant,
	/// the fade resets to its beginning and the height animates to 400; on Complete the fade plays.
	/// Equal heights do nothing unless the call is instant, which jumps the fade to its end.
	/// </summary>
	private void RefreshBackgroundHeight(bool instant)
	{
		int i = IndexOfVisibleContent();
		if (i < 0)
		{
			return;
		}
		float contentHeight = allContents[i].Height;
		if (!instant && Mathf.Approximately(contentHeight, BackgroundHeight))
		{
			return;
		}
		if (instant)
		{
			fadeInAnimator.ResetToEnd();
		}
		else
		{
			fadeInAnimator.ResetToBeginning();
		}
		backgroundHeightAnimator.AnimateTo(contentHeight, instant);
	}

	private void SetModIOBrowserVisible(bool visible)
	{
		modIoBrowser.SetActive(visible);
		// The game UI is hidden while the browser is active and shown again when it closes.
		Services.GetService<IUIService>().IsUiVisible = !visible;
		if (!visible)
		{
			// On close, the runtime module database is reloaded if that service exists, and the
			// modding menu stored by PostLoad is marked dirty.
			Services.GetService<IRuntimeService>()?.ReloadRuntimeModuleDatabase();
			moddingMenu.Dirtyfy();
		}
	}

	private void BackgroundHeightAnimator_Complete()
	{
		fadeInAnimator.ResetToBeginning(instant: false);
		fadeInAnimator.Play();
	}

	private void FadeInAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
	{
		// Contents accept input only when the fade is not running and has reached its end.
		allContentsGroup.InteractiveSelf = !inProgress && source.IsAtEnd();
	}

	private void PanelContent_VisibleGloballyChange(bool visible)
	{
		if (visible)
		{
			// Only a sub-panel becoming visible triggers the animated resize.
			RefreshBackgroundHeight(instant: false);
		}
	}

	private void PanelContent_PositionOrSizeChanged(bool positionChanged, bool sizeChanged)
	{
		if (sizeChanged)
		{
			RefreshBackgroundHeight(instant: false);
		}
	}

	private void AuthentificationMethod_MethodChosen(ExternalAuthenticationProvider authentificationProvider)
	{
		switch (authentificationProvider)
		{
		case ExternalAuthenticationProvider.Email:
			InjectAction(Action.AuthMethod_Email);
			break;
		case ExternalAuthenticationProvider.Steam:
			InjectAction(Action.AuthMethod_Steam);
			break;
		}
	}

	private void TermsOfUse_Agreed()
	{
		InjectAction(Action.TermsOfUse_Agree);
	}

	private void TermsOfUse_Declined()
	{
		InjectAction(Action.TermsOfUse_Declined);
	}

	private void Authentification_AuthentificationSuccess()
	{
		InjectAction(Action.AuthSuccess);
	}

	private void Authentificated_BackToModdingMenuRequested(bool modIoBrowserRequested)
	{
		// The authenticated panel either asks for the browser, which is a transition only from
		// Authentified, or quits.
		InjectAction(modIoBrowserRequested ? Action.GoToBrowser : Action.Quit);
	}

	private void ModIoBrowserQuitButton_CloseBrowserRequested()
	{
		InjectAction(Action.Quit);
	}

	private void ModIOUtility_ServerStatusChanged(ModIOUtility.ServerStatusTypes type)
	{
		if (type == ModIOUtility.ServerStatusTypes.Failure)
		{
			// The error panel is shown first, then Error is injected. From the EULA states or
			// SteamAuth this returns to AuthMethodChoice; elsewhere it is left unhandled.
			errorPanel.Show(ModIOUtility.ServerRequestError);
			InjectAction(Action.Error);
		}
	}

	private void CloseButton_LeftClick(IUIButton source)
	{
		InjectAction(Action.Quit);
	}
}
