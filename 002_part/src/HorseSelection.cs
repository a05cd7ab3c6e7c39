/*
 * Lets the player browse a row of horses, focus one for care, and rename or unlock it. Selection
 * is one index into Horses, moved by the arrow buttons, by swipe events from HorseSelectionSwipe,
 * or by lookup of a stored name, and every move passes through ChangeSelection(int, bool, bool).
 * That method updates the arrows, label, camera, lock state, care menu and course buttons. A tap
 * that starts and ends on the current horse toggles its focus. Store purchases and the rename
 * popups call back into this class and act on the current horse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class HorseSelection : InputListener
{
    public UIWindow header;
    public UIWindow courseButtonsGroup;
    public UIWindow selectLeftWindow;
    public UIWindow selectRightWindow;

    public GameObject lockedIndicator;
    public GameObject changeNameButton;

    public Button userCoursesButton;
    public Button systemCoursesButton;

    public SelectionScreenLogic mainLogic;
    public HorseCare horseCare;
    public TutorialStep horseCareTutorialStep;
    public WorldMapWindow mapWindow;
    public PopupManager pManager;

    public HorseSelectionSwipe swipeSensor;

    public HorseData[] Horses;
    public PlayerCamera SceneCamera;

    public Text horseNameText;

    public int renamePriceOffline = 1;
 
    public String nameChangeMessageLocaID;
    public String nameChangeFeatureUnavailable;
    public String nameChangeOfflineMessageLocaID;
    public string iapIDAllHorses = "gp1324ia8";
    

    /// <summary>
    /// Starts at -1 so CurrentSelectedHorse is null until a selection is made.
    /// </summary>
    private int currentSelected = -1;
    /// <summary>
    /// One value shared by all inputs; each new press overwrites it.
    /// </summary>
    private Vector3 pressBeginPosition;

    private Button selectLeftButton;
    private Button selectRightButton;

    private bool selected;

    public float inputCancelDistanceThreshold = 2;

    /// <summary>
    /// Maps an input ID to the horse under its press, kept only for presses that began on the
    /// current horse.
    /// </summary>
    Dictionary<int, HorseData> currentValidInputs = new Dictionary<int, HorseData>();

    /// <summary>
    /// Null while the index is outside Horses, which includes the initial -1.
    /// </summary>
    public HorseData CurrentSelectedHorse
    {
        get
        {
            if(currentSelected >= 0 && currentSelected < Horses.Length)
            {
                return Horses[currentSelected];                
            }
            return null;
        }
    }

    /// <summary>
    /// Set only when ChangeSelection lands on a playable horse, so it keeps the previous playable
    /// one while a locked horse is shown.
    /// </summary>
    public HorseData LastSelectedAllowedHorse
    {
        get;
        private set;
    }

    public bool HasHorseFocused
    {
        get { return selected;  }
    }

    HorseData horseToRename;


    void Awake()
    {
        selectLeftButton = selectLeftWindow.GetComponent<Button>();
        selectRightButton = selectRightWindow.GetComponent<Button>();
        // Removed again in OnDestroy, together with the swipe handler added in Start.
        Store.IngameStore.PurchaseCallback += OnPurchased;
    }

    /// <summary>
    /// Runs for any purchase and only checks whether the current horse's own store item is now
    /// owned; it does not refresh LastSelectedAllowedHorse.
    /// </summary>
    void OnPurchased(string purchasedID, string currency, float amount)
    {
        if(CurrentSelectedHorse != null && Store.IngameStore.IsPurchased(CurrentSelectedHorse.storeID))
        {
            SetUnlockedStatus(true);
        }
    }

    // Use this for initialization
    void Start()
    {
        swipeSensor.Swiped += OnSwiped;
    }

    private void OnDestroy()
    {
        swipeSensor.Swiped -= OnSwiped;
        Store.IngameStore.PurchaseCallback -= OnPurchased;
    }

    /// <summary>
    /// Casts a ray from the main camera through the screen point and looks for HorseData on the hit
    /// collider or its parents; returns null when nothing is hit.
    /// </summary>
    HorseData GetHorseData(Vector3 screenPosition)
    {
        RaycastHit hitInfo;
        if(Physics.Raycast(Camera.main.ScreenPointToRay(screenPosition), out hitInfo)){
            return hitInfo.collider.GetComponentInParent<HorseData>();
        }
        return null;
    }

    /// <summary>
    /// true moves to the previous horse, false to the next.
    /// </summary>
    void OnSwiped(bool direction)
    {
        if (direction)
        {
            ChangeSelection(-1);
        }
        else
        {
            ChangeSelection(1);
        }
    }

    public override bool OnPressDown(InputData input)
    {
        // Presses on UI or during horse care are never tracked, so their release cannot toggle
        // focus.
        if (input.IsOnUI || horseCare.IsCaring)
        {
            return false;
        }

        HorseData horseData = GetHorseData(input.ScreenPosition);
        pressBeginPosition = input.ScreenPosition;

        // A press on empty ground while nothing is selected also matches, because both sides are
        // null.
        if (horseData == CurrentSelectedHorse)
        {
            currentValidInputs.Add(input.InputID, horseData);
        }
        return false;
    }

    public override bool OnPressed(InputData input)
    {
        return false;
    }


    public override bool OnReleased(InputData input)
    {

        //Check displacement on released
        if ((pressBeginPosition - input.ScreenPosition).magnitude > inputCancelDistanceThreshold)
        {
            CancelInput();
            return false;
        }

        HorseData startHorse;
        if (currentValidInputs.TryGetValue(input.InputID, out startHorse))
        {
            HorseData horseData = GetHorseData(input.ScreenPosition);
            // The entry is removed before the checks below, so each tracked press is handled once.
            currentValidInputs.Remove(input.InputID);

            if (horseData == startHorse)
            {
                if (startHorse == CurrentSelectedHorse && !horseCare.IsCaring)
                {
                    // Toggles focus on the current horse without moving the index, with an
                    // animated camera; returning true consumes the release.
                    ChangeSelection(0, !selected, true);
                    return true;
                }
            }
        }
        return false;
    }

    public override void CancelInput()
    {
        currentValidInputs.Clear();
    }

    public void RequestNameChange()
    {
        // Kept so ChangeHorseName renames this horse even if the selection moves while the popup
        // is open.
        horseToRename = CurrentSelectedHorse;
        
        // The first rename opens the name popup directly; later ones go through a message popup.
        if(!CurrentSelectedHorse.HasNameChanged)
        {
            // Just rename it
            Debug.Log("default behaviour");
            OpenNameChangePopup();
        }
        else{
            Debug.Log("second renaming behaviour");
            MessagePopup popUp = pManager.OpenPopupWindow("MessagePopup") as MessagePopup;
            
            // FREE_TO_PAY
            bool paidPlayer = false;

            if (RewardedAds.IsRewardedVideoAvailable || paidPlayer)
            {
                popUp.SetData("", LocaManager.GetString(nameChangeMessageLocaID), true, "", "");
                // Only this branch sets a callback, so the error popup below leads nowhere.
                popUp.SetCallback(OnRequestNameChangeCallback);
            }
            else
            {
                popUp.SetData("ERROR", LocaManager.GetString(nameChangeFeatureUnavailable), false, "", "");
            }
        }
    }

    void OnRequestNameChangeCallback(int result)
    {
        // A result of 1 plays the ad, whose completion opens the name popup.
        if (result == 1)
        {
            RewardedAds.ShowChangeNameAd(OpenNameChangePopup);
        }
    }

    void OnChangeNameCallback(int result)
    {
        HorseNameChangePopup popup;
        pManager.GetPopupWindow<HorseNameChangePopup>(out popup);

        // A result of 0 applies the name, and only when it differs from the current one; the popup
        // is closed on every result.
        if (result == 0 && String.Compare(CurrentSelectedHorse.HorseName, popup.horseNameInputField.text) != 0)
        {
            ChangeHorseName(popup.horseNameInputField.text);
        }

        pManager.ClosePopupWindow("HorseNameChangePopup");
    }

    void OpenNameChangePopup()
    {
        HorseNameChangePopup popup = pManager.OpenPopupWindow("HorseNameChangePopup") as HorseNameChangePopup;
        popup.SetCallback(OnChangeNameCallback);
    }

    /// <summary>
    /// Needs horseToRename from RequestNameChange first; the tracking event fires before the label
    /// and stored name change.
    /// </summary>
    public void ChangeHorseName(string name)
    {        
        TrackingEvents.HorseRenamedEvent();       
        horseNameText.text = name;
        horseToRename.SetCustomizedName(name);
    }

    public void ExitSelectionMode(bool forced = false)
    {
		horseCare.Reset();
        horseCare.CloseHorseCareMenu();

        courseButtonsGroup.Close(forced);
        selectLeftWindow.Close(forced);
        selectRightWindow.Close(forced);
        header.Close(forced);
    }

    public void EnterSelectionMode(bool forced = false)
    {
        courseButtonsGroup.Open(forced);
        header.Open(forced);

        // With no stored name this falls back to the first horse; a name that matches no horse
        // leaves the selection as it was.
        if (string.IsNullOrEmpty(GamePlayData.SelectedHorseName))
        {
            ResetSelection();
        }
        else
        {
            // Never zooms in, and animates only when not forced.
            ChangeSelection(GamePlayData.SelectedHorseName, false, !forced);
        }
    }

    public void ResetSelection()
    {
        // The step of +1 below moves -1 to 0, selecting the first horse unfocused.
        currentSelected = -1;
        ChangeSelection(1, false, true);
    }

    public void SelectLeft()
    {
        ChangeSelection(-1);
    }

    public void SelectRight()
    {
        ChangeSelection(1);
    }

    /// <summary>
    /// Linear search by HorseName; the first match becomes the index, then a zero step refreshes
    /// everything.
    /// </summary>
    public bool ChangeSelection(string wishedHorse, bool zoom, bool animate = false)
    {
        for (int i = 0; i < Horses.Length; i++)
        {
            if(Horses[i].HorseName.CompareTo(wishedHorse) == 0)
            {
                currentSelected = i;
                return ChangeSelection(0, zoom, animate);
            }
        }
        return false;
    }

    public bool ChangeSelection(int change)
    {
        return ChangeSelection(change, false, true);
    }

    /// <summary>
    /// The rename button and the lock indicator are always shown opposite to each other.
    /// </summary>
    void SetUnlockedStatus(bool value)
    {
        changeNameButton.gameObject.SetActive(value);
        lockedIndicator.SetActive(!value);

    }

    public void OnLockedHorseClicked()
    {
        mainLogic.OnStoreButtonClicked();
        Store.IngameStoreUI.SetSelection(CurrentSelectedHorse.storeID, true);
    }

    /// <summary>
    /// Clears the old horse's highlight, steps the index, then rebuilds every dependent view for
    /// the new horse; returns whether the new horse is playable.
    /// </summary>
    public bool ChangeSelection(int change, bool select, bool animate = false)
    {
        //first deselect the old one if any
        if(CurrentSelectedHorse != null)
        {
            CurrentSelectedHorse.horseCareAnimator.SetSelectedState(false);
        }

        currentSelected += change;

        // Steps are clamped, not wrapped: at index 0 a step of -1 stays at 0, and with 5 horses a
        // step of +1 from 4 stays at 4.
        if (currentSelected < 0)
        {
            currentSelected = 0;
        }
        // Horses must not be empty: the index would end at -1 and horseData below would be null.
        if (currentSelected >= Horses.Length)
        {
            currentSelected = Horses.Length - 1;
        }

        // Each arrow is enabled and shown only while a neighbour exists on its side.
        selectLeftButton.interactable = currentSelected > 0;
        selectRightButton.interactable = currentSelected < Horses.Length - 1;

        if(currentSelected > 0)
        {
            if(!selectLeftWindow.IsOpen)
            {
                selectLeftWindow.Open();
            }
        }
        else
        {
            if(selectLeftWindow.IsOpen)
            {
                selectLeftWindow.Close();
            }
        }

        if (currentSelected < Horses.Length - 1)
        {
            if(!selectRightWindow.IsOpen)
            {
                selectRightWindow.Open();
            }
        }
        else
        {
            if(selectRightWindow.IsOpen)
            {
                selectRightWindow.Close();
            }
        }

        HorseData horseData = CurrentSelectedHorse;

        // A custom name wins; otherwise the label shows the localized race name.
        if (horseData.HasNameChanged)
        {
            horseNameText.text = horseData.HorseName;
        }
        else
        {
            Store.IapItem iapItem = null;
            if (iapItem != null)
            {
                this.horseNameText.text = LocaManager.GetString(iapItem.locaIdTitle);
            }
            else
            {
                this.horseNameText.text = LocaManager.GetString(horseData.raceNameLocaID);
            }
        }

        SceneCamera.UpdateFromController(false, false, 0, 0, 0, animate);

        bool canPlay = false;

        // Horses outside the store are always playable; store horses only once bought.
        if (horseData.IsStoreItem)
        {
            if(horseData.HasBeenBought())
            {
                canPlay = true;
                LastSelectedAllowedHorse = horseData;
                SetUnlockedStatus(true);
            }
            else{
                SetUnlockedStatus(false);
            }
        }
        else
        {
            canPlay = true;
            LastSelectedAllowedHorse = horseData;
            SetUnlockedStatus(true);
        }

        // Focus is granted only to a playable horse, so a select request on a locked horse leaves
        // it unfocused.
        selected = canPlay && select;

        //Update selection animation
        CurrentSelectedHorse.horseCareAnimator.SetSelectedState(selected);

        // Selecting a locked horse opens the store instead, preselecting its item.
        if(select && !canPlay)
        {
            mainLogic.OnStoreButtonClicked();
            Store.IngameStoreUI.SetSelection(horseData.storeID, true);
        }     

        // Focusing completes an open care tutorial step, zooms in, opens care and hides the course
        // buttons.
        if (select && canPlay)
        {
            if (horseCareTutorialStep.IsOpen)
            {
                horseCareTutorialStep.SetCompleted();
            }
            SceneCamera.SetControlOptions(horseData.selectionZoomedInCamOptions, null);
            horseCare.OpenHorseCareMenu(); 

            if(courseButtonsGroup.IsOpen)
            {
                courseButtonsGroup.Close();
                userCoursesButton.interactable = false;
                systemCoursesButton.interactable = false;
            }
        }

        // Any other outcome zooms out, closes care, moves on from a completed care tutorial and
        // brings the course buttons back.
        if (!select || !canPlay)
        {
			SceneCamera.SetControlOptions(horseData.selectionZoomedOutCamOptions, null);
			horseCare.Reset();
			horseCare.CloseHorseCareMenu();

			if (horseCareTutorialStep.IsCompleted)
			{
			    TutorialManager.SetTutorial(horseCareTutorialStep.NextTutorialStep);
			}
			if (!courseButtonsGroup.IsOpen)
			{
			    courseButtonsGroup.Open();
                userCoursesButton.interactable = true;
                systemCoursesButton.interactable = true;
            }
        }

        return canPlay;        
    }



}
