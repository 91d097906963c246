/*
 * Supplies text and window callbacks for state share, territory stealing and era star
 * notifications. It also defines the wrapper that groups Notification objects sharing one
 * NotificationDataConfig. A wrapper is bound to an index into NotificationsController.AllConfigs
 * and reads that entry by reference on each call. Most getters first ask the config's delegates,
 * using the stackable ones over the whole group when the config is stackable. Otherwise they fall
 * back to the notification UI mapper, then to error text or an empty texture. Add, Refresh and
 * Remove keep a packed array of notifications. Subclasses override description and focus for
 * canceled status categories, and supply a toast display time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI {

  public partial class NotificationsController : INotificationsController {

    // State share notification
    private static string GetOpponentMoraleLowDescription(Notification<OpponentMoraleLowNotificationData> notif, NotificationContext context) {
      // Each description helper looks up the mapper for its data type and logs and returns visible
      // error text when it is missing. Otherwise it localizes the mapper's description with the
      // empire name, rendered in the secondary colour, as the first argument.
      var mapper = Utils.DataUtils.GetNotificationUIMapper<OpponentMoraleLowNotificationData>();
      if(mapper == null) {
        Diagnostics.LogError("Invalid UIMapper for 'OpponentMoraleLowNotificationData'.");
        return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'OpponentMoraleLowNotificationData'");
      }

      var empireColor = EmpireColor.Secondary;
      var empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, empireColor, false, false);

      // The morale amount goes in as plain ToString text here, while the description for your own
      // morale formats it with FormatAmount.
      return Utils.TextUtils.Localize(mapper.Description
        , empireName
        , notif.Data.MoralAmount.ToString()
      );
    }

    private static string GetYourMoraleLowDescription(Notification<YourMoraleLowNotificationData> notif, NotificationContext context) {
      var mapper = Utils.DataUtils.GetNotificationUIMapper<YourMoraleLowNotificationData>();
      if(mapper == null) {
        Diagnostics.LogError("Invalid UIMapper for 'YourMoraleLowNotificationData'.");
        return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'YourMoraleLowNotificationData'");
      }

      var empireColor = EmpireColor.Secondary;
      var empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, empireColor, false, false);

      return Utils.TextUtils.Localize(mapper.Description
        , empireName
        , Utils.FormatUtils.FormatAmount(notif.Data.MoralAmount)
      );
    }

    /// <summary>
    /// When used as a config's intrusive window getter, a non-null getter makes wrappers of that
    /// config report IsImmersive.
    /// </summary>
    private static IIntrusiveWindow GetStateShareTutorialWindow() {
      return WindowsUtils.GetWindow<StateShareTutorialWindow>();
    }

    // Special notification narrated only for attacker when an army starts stealling territory
    private static string GetArmyStartsStealingTerritoryDescription(Notification<ArmyStartsStealingTerritoryNotificationData> notif, NotificationContext context) {
      var mapper = Utils.DataUtils.GetNotificationUIMapper<ArmyStartsStealingTerritoryNotificationData>();
      if (mapper == null) {
        Diagnostics.LogError("Invalid UIMapper for 'ArmyStartsStealingTerritoryNotificationData'.");
        return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'ArmyStartsStealingTerritoryNotificationData'");
      }

      // The territory name becomes the second localize argument, after the empire name.
      var notifTerritory = Utils.GameUtils.GetTerritoryName(notif.Data.TerritoryIndex);
      var empireColor = EmpireColor.Secondary;
      var empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, empireColor, false, false);

      return Utils.TextUtils.Localize(mapper.Description
        , empireName
        , notifTerritory
      );
    }

    /// <summary>
    /// When used as a config's CanFocus, this makes the wrapper's CanFocus true even if the config
    /// has no Focus delegate.
    /// </summary>
    private static bool CanFocusArmyStartsStealingTerritory(Notification<ArmyStartsStealingTerritoryNotificationData> notif, NotificationContext context) {
      return true;
    }

    /// <summary>
    /// The era star unlocked notification opens in the immersive notification window, like the
    /// other era notifications.
    /// </summary>
    private static IIntrusiveWindow GetEraStarUnlockedImmersiveWindow() {
      return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
    }
  }

  public class NotificationDataWrapper {
    /// <summary>
    /// Index into NotificationsController.AllConfigs. It is -1 until Bind, and Config cannot be
    /// read while it is -1 because the array index would be out of range.
    /// </summary>
    private int notificationConfigIndex = -1;

    /// <summary>
    /// Starts with room for five entries, and Add grows it by one slot when full. Only the first
    /// notificationsLength entries are live.
    /// </summary>
    private Notification[] notifications = new Notification[5];
    private int notificationsLength;
    /// <summary>
    /// Group Id, taken from the first notification added while it is negative. Unbind resets it to
    /// -1, but Clear and Remove leave it unchanged.
    /// </summary>
    private int id = -1;
    public int Id { get { return id; } }
    public int NumberOfNotifications { get { return notificationsLength; } }

    private Type notificationDataType;

    private NotificationUIMapper uiMapper;

    public Type NotificationDataType { get => notificationDataType; }
    public bool IsImmersive { get { return Config.GetIntrusiveWindow != null; } }
    public bool IsToast { get { return Config.IsToast; } }
    public int IntrusivePriority { get { return Config.IntrusivePriority; } }
    public NotificationUIMapper NotificationUIMapper { get { return uiMapper; } }

    /// <summary>
    /// Returns a reference into the shared config array, so each access sees the current entry
    /// rather than a snapshot taken at Bind.
    /// </summary>
    private ref NotificationDataConfig Config { get { return ref NotificationsController.AllConfigs[notificationConfigIndex]; } }

    public Notification this[int index] { get { return notifications[index]; } }

    public NotificationStatus GetStatus(int notificationIndex = -1) {
      // If no notification is given, we are determining whether the entire group is 'Available' (least restrictive) or 'Read' (most restrictive).
      if(notificationIndex >= 0) {
        return notifications[notificationIndex].NotificationStatus;
      } else {
        // Example: live statuses Read, Available, Read give Available, while an empty group gives
        // Read.
        for(int i = 0; i < notificationsLength; i++) {
          if(notifications[i].NotificationStatus == NotificationStatus.Available) {
            // No need to continue searching, since we are in the least restrictive mode.
            return NotificationStatus.Available;
          }
        }
        // If we didn't find a notification that was Available, then we are all read.
        return NotificationStatus.Read;
      }
    }

    /// <summary>
    /// Returns the first unread notification's index from within the group.
    /// </summary>
    public int IndexOfUnreadNotification() {
      // Returns -1 when no live notification is Available, including for an empty group.
      for(var i = 0; i < notificationsLength; i++) {
        if(notifications[i].NotificationStatus == NotificationStatus.Available) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Returns the most recent notification's Id from within the group.
    /// </summary>
    public int FindLatestNotificationId() {
      // Starting at -1 makes an empty group return -1. Otherwise the result is the largest
      // NotificationId; for example, ids 4, 9, 7 give 9.
      int notificationId = -1;
      for(var i = 0; i < notificationsLength; i++) {
        notificationId = Mathf.Max(notificationId, notifications[i].NotificationId);
      }
      return notificationId;
    }

    /// <summary>
    /// Order of preference: the stackable title over the whole group, then the config's
    /// per-notification title, then the mapper title, then error text naming the data type. An
    /// empty or null string from a delegate counts as no result and falls through.
    /// </summary>
    public virtual string GetTitle(NotificationContext context, int index = 0) {
      ref var config = ref Config;

      // Handle stackable notifications that group and use a special stacked title in addition to normal singular title.
      if(config.IsStackable) {
        var stackedTitle = config.GetStackableTitle?.Invoke(this.notifications, notificationsLength) ?? String.Empty;
        if(!String.IsNullOrEmpty(stackedTitle)) {
          return stackedTitle;
        }
      }

      var title = config.GetTitle?.Invoke(notifications[index], context) ?? String.Empty;
      if(!String.IsNullOrEmpty(title)) {
        return title;
      }
      return uiMapper?.Title ?? Utils.TextUtils.ErrorText(notificationDataType.Name);
    }

    /// <summary>
    /// Uses the same fallback chain as GetTitle, ending in the mapper description or a generic
    /// missing-mapper error text.
    /// </summary>
    public virtual string GetDescription(NotificationContext context, int index = 0) {
      ref var config = ref Config;
      if(config.IsStackable) {
        var stackedLongDescription = config.GetStackableDescription?.Invoke(this.notifications, notificationsLength) ?? String.Empty;
        if(!String.IsNullOrEmpty(stackedLongDescription)) {
          return stackedLongDescription;
        }
      }

      var description = config.GetDescription?.Invoke(notifications[index], context) ?? String.Empty;
      if(!String.IsNullOrEmpty(description)) {
        return description;
      }
      return uiMapper?.Description ?? Utils.TextUtils.ErrorText("Missing NotificationUIMapper");
    }

    /// <summary>
    /// Unlike title and description, the long description ignores stacking. After the config
    /// delegate and the mapper's long description it falls back to GetDescription, which can still
    /// return stacked text.
    /// </summary>
    public virtual string GetLongDescription(NotificationContext context, int index = 0) {
      var longDescription = Config.GetLongDescription?.Invoke(notifications[index], context) ?? String.Empty;
      if(!String.IsNullOrEmpty(longDescription)) {
        return longDescription;
      }

      longDescription = uiMapper?.LongDescription;
      if(!String.IsNullOrEmpty(longDescription)) {
        return longDescription;
      }

      return GetDescription(context, index);
    }

    public virtual string GetContextTitle(NotificationContext context, int index) {
      // Has no mapper fallback: it returns an empty string when the config has no context title
      // delegate or the delegate returns null.
      return Config.GetContextTitle?.Invoke(notifications[index], context) ?? String.Empty;
    }

    /// <summary>
    /// Get Notification's Background Artwork
    /// </summary>
    public virtual UITexture GetArtwork(NotificationContext context, int index = 0) {
      ref var config = ref Config;
      // A stackable config without a stackable artwork delegate falls through to the singular
      // delegate. A delegate's result is returned as is, and the mapper image is used only when
      // neither delegate exists.
      if(config.IsStackable && (config.GetStackableArtwork != null)) {
        // Try to use the artwork specific to the stacking notification.
        return config.GetStackableArtwork(this.notifications, notificationsLength);
      } else if(config.GetArtwork != null) {
        // Fall back to the default singular notification behavior.
        return config.GetArtwork(notifications[index], context);
      }
      return uiMapper?.GetImage(DataUtils.ImageSize.NotificationBackground) ?? UITexture.None;
    }

    /// <summary>
    /// Get Notification's Picto
    /// </summary>
    public virtual UITexture GetPicto(NotificationContext context, int index = 0) {
      ref var config = ref Config;
      if(config.IsStackable && (config.GetStackablePicto != null)) {
        // Try to use the artwork specific to the stacking notification.
        return config.GetStackablePicto(this.notifications, notificationsLength);
      } else if(config.GetPicto != null) {
        // Fall back to the default singular notification behavior.
        return config.GetPicto(notifications[index], context);
      }
      // Same choice as GetArtwork, but the mapper fallback uses the notification icon size.
      return uiMapper?.GetImage(DataUtils.ImageSize.NotificationIcon) ?? UITexture.None;
    }

    /// <summary>
    /// Returns the narration data for the notification
    /// </summary>
    public NarratorData GetNarratorData(NotificationContext context, int index = 0) {
      Notification notif = notifications[index];
      // Checks the flags of this wrapper's stored notification, which only change when Refresh
      // replaces the entry with one whose status or flags differ.
      if((notif.NotificationFlags & NotificationFlags.IsSeenByPlayer) != 0) {
        return NarratorData.Invalid;
      }

      // The order is posted before the delegate check, so the notification is marked seen even
      // when its config supplies no narrator data.
      SandboxManager.PostOrder(new OrderChangeNotificationFlags {
        NotificationId = notif.NotificationId,
        NewNotificationFlags = notif.NotificationFlags | NotificationFlags.IsSeenByPlayer
      });

      if(Config.GetNarratorData == null) {
        return NarratorData.Invalid;
      }

      return Config.GetNarratorData(notif, context);
    }

    /// <summary>
    /// Return true if the notification can call focus
    /// </summary>
    public virtual bool CanFocus(NotificationContext context, int index = 0) {
      ref var config = ref Config;
      // A config CanFocus delegate decides when present. Otherwise focus is allowed exactly when a
      // Focus delegate exists.
      return (config.CanFocus?.Invoke(notifications[index], context)) ?? (config.Focus != null);
    }

    /// <summary>
    /// Ability to autofocus on the notification's location. (Can override the per-notification CanFocus result).
    /// </summary>
    public virtual bool CanAutoFocus() {
      return Config.CanAutoFocus;
    }

    /// <summary>
    /// Action when user clicks on notification
    /// </summary>
    public virtual bool Focus(NotificationContext context, int index = 0) {
      ref var config = ref Config;

      // Narration runs before the Focus check, so a click can still mark the notification seen and
      // read a sentence when the config has no Focus function.
      NarratorData narratorData = GetNarratorData(context, index);
      if(narratorData.IsValid) {
        Cyrotor.Mercury.Presentation.Presentation.PresentationNarratorController.TryReadNarratorSentence(narratorData);
      }

      if(config.Focus == null) {
        Diagnostics.LogWarning($"NotificationDataConfig '{notificationDataType}' has no Focus function.");
        return false;
      }

      return config.Focus(notifications[index], context);
    }

    /// <summary>
    /// Get the intrusive window that should appear on game screen.
    /// </summary>
    public IIntrusiveWindow GetIntrusiveWindow() {
      return Config.GetIntrusiveWindow?.Invoke();
    }

    /// <summary>
    /// Caches the config's data type and the notification UI mapper for that type. It leaves the
    /// stored notifications, their count and the group Id unchanged.
    /// </summary>
    internal void Bind(int configIndex) {
      ref var config = ref NotificationsController.AllConfigs[configIndex];

      this.notificationConfigIndex = configIndex;
      this.notificationDataType = config.NotificationDataType;
      this.uiMapper = Utils.DataUtils.GetNotificationUIMapper(this.notificationDataType);
    }

    /// <summary>
    /// Resets the config link, data type, mapper and Id, but keeps the stored notifications and
    /// their count.
    /// </summary>
    internal void Unbind() {
      id = -1;
      uiMapper = null;
      notificationDataType = null;
      notificationConfigIndex = -1;
    }

    internal bool Contains(int notificationId) {
      for(int i = 0; i < notificationsLength; ++i) {
        if(notifications[i].NotificationId == notificationId) {
          return true;
        }
      }
      return false;
    }

    internal void Add(Notification notification) {
      // A null array counts as length 0. A full array grows to exactly one more than the live
      // count; for example, a full array of 5 becomes 6.
      if((notifications?.Length ?? 0) < notificationsLength + 1) {
        Array.Resize(ref notifications, notificationsLength + 1);
      }
      // Stores the object returned by Clone, filled by CopyTo from the incoming notification,
      // rather than the caller's instance.
      Notification notificationCopy = notification.Clone();
      notification.CopyTo(notificationCopy);
      notifications[notificationsLength++] = notificationCopy;
      if(id < 0) {
        id = notificationCopy.NotificationId;
      }
    }

    /// <summary>
    /// Returns true only when a stored notification with the same Id differs in status or flags,
    /// and then replaces it the same way Add stores entries. Unchanged values return false, and an
    /// unknown Id logs an error and returns false.
    /// </summary>
    internal bool Refresh(Notification notification) {
      int notificationId = notification.NotificationId;

      for(int i = 0; i < notificationsLength; ++i) {
        Notification oldNotif = notifications[i];
        if(notificationId == oldNotif.NotificationId) {
          if(oldNotif.NotificationStatus != notification.NotificationStatus ||
             oldNotif.NotificationFlags != notification.NotificationFlags) {
            notifications[i] = notification.Clone();
            notification.CopyTo(notifications[i]);
            return true;
          } else {
            return false;
          }
        }
      }

      Diagnostics.LogError($"Notification {notificationId} was not found in this Wrapper");
      return false;
    }

    internal void Remove(int notificationId) {
      // Shifts later entries down one place to keep live entries packed, while removing the last
      // live entry just nulls its slot. Example: ids 3, 5, 8 with 5 removed give 3, 8 and a length
      // of 2.
      int index = IndexOfNotification(notificationId);

      if(index == (notificationsLength - 1)) {
        notifications[index] = null;
      } else {
        Array.Copy(notifications, index + 1, notifications, index, notifications.Length - (index + 1));
      }

      notificationsLength--;
      // When the group becomes empty, Clear nulls every slot, while the group Id stays as it was.
      if(notificationsLength == 0) {
        Clear();
      }

    }

    internal void Clear() {
      if(notifications != null) {
        // Nulls every slot, not only the live ones, and keeps the array's current size.
        Array.Clear(notifications, 0, notifications.Length);
      }
      notificationsLength = 0;
    }

    private int IndexOfNotification(int notificationId) {
      for(int i = 0; i < notificationsLength; ++i) {
        if(notifications[i].NotificationId == notificationId) {
          return i;
        }
      }
      return -1;
    }
  }

  public class NotificationDataWrapper_StatusCategoryCanceled : NotificationDataWrapper {

    /// <summary>
    /// Position in the entity list that the next Focus moves past. It starts at -1 so the first
    /// Focus targets entity 0.
    /// </summary>
    private int currentEntityNotificationIndex = -1;

    public override string GetDescription(NotificationContext context, int index = 0) {

      // The cast requires every notification in this group to carry
      // StatusCategoryCanceledNotificationData.
      var statusCatCancelNotif = (Notification<StatusCategoryCanceledNotificationData>)this[index];
      string statusCategoryName = Utils.DataUtils.GetTitle(statusCatCancelNotif.Data.CancelledStatusCategoryDefinitionName);
      LocalizedStringParameter statusStringParameter = new LocalizedStringParameter {
        StringValue = statusCategoryName,
        Prefix = TextUtils.VariableFormattingBeginTag,
        Suffix = TextUtils.VariableFormattingEndTag
      };
      LocalizedStringParameter nameStringParameter = GetLocalizedEntityStringParameter(statusCatCancelNotif);

      // The mapper is looked up by the data type's name. The description is localized with the
      // status category title and then the entity parameter.
      var mapper = Utils.DataUtils.GetUIMapper(new StaticString(typeof(StatusCategoryCanceledNotificationData).Name));
      return UIServiceAccessManager.LocalizationService.Localize(mapper.Description, string.Empty, statusStringParameter, nameStringParameter);
    }

    public override bool Focus(NotificationContext context, int index = 0) {
      var statusCatCancelNotif = (Notification<StatusCategoryCanceledNotificationData>)this[index];
      var position = new Vector2(0.5f, 0.5f);
      // Each focus moves on to the next entity, wrapping back to the first.
      this.currentEntityNotificationIndex++;
      // Example: with 3 entities, successive Focus calls visit 0, 1, 2, 0. The counter belongs to
      // the wrapper, not to one notification, so focusing another index continues from the last
      // position.
      if(this.currentEntityNotificationIndex >= statusCatCancelNotif.Data.Entities.Length) {
        this.currentEntityNotificationIndex = 0;
      }
      ref StatusCategoryCanceledNotificationData.EntityInfo entityData = ref statusCatCancelNotif.Data.Entities[this.currentEntityNotificationIndex];
      WorldPosition worldPosition = new WorldPosition(entityData.TileIndex);
      Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, position, Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio, 1f);
      return true;
    }

    private LocalizedStringParameter GetLocalizedEntityStringParameter(Notification<StatusCategoryCanceledNotificationData> specificNotif) {
      // Builds a localization key from the shared entity type, or an empty string when no type is
      // given.
      string allEntitiesLocalizedType = string.IsNullOrEmpty(specificNotif.Data.AllEntitiesLocalizedType) ? string.Empty : ("%SimulationEntity" + specificNotif.Data.AllEntitiesLocalizedType + "Title");
      int totalLength = specificNotif.Data.Entities.Length;
      // FloatValue holds the entity count, and StringValue is chosen below.
      LocalizedStringParameter output = new LocalizedStringParameter {
        StringValue = string.Empty,
        FloatValue = totalLength,
        Prefix = TextUtils.VariableFormattingBeginTag,
        Suffix = TextUtils.VariableFormattingEndTag
      };
      if(totalLength <= 0) {
        return output;
      }
      // One entity shows its own name. Several entities show the type key, unless every name
      // matches the first, in which case that common name is used. Example: names A, A give A, and
      // A, B give the type key. Empty names fall back to the type key, and an empty result falls
      // back to the default title key.
      string firstEntityName = specificNotif.Data.Entities[0].EntityName;
      if(totalLength == 1) {
        output.StringValue = string.IsNullOrEmpty(firstEntityName) ? allEntitiesLocalizedType : firstEntityName;
      } else {
        string differentEntityName = firstEntityName;
        if(IsOneEntityNameDifferent(specificNotif, differentEntityName)) {
          output.StringValue = allEntitiesLocalizedType;
        } else {
          output.StringValue = string.IsNullOrEmpty(firstEntityName) ? allEntitiesLocalizedType : firstEntityName;
        }
      }
      if(string.IsNullOrEmpty(output.StringValue)) {
        output.StringValue = "%SimulationEntityDefaultTitle";
      }
      return output;
    }

    /// <summary>
    /// Compares every entity, including the first, so a single-entry list always returns false.
    /// </summary>
    private bool IsOneEntityNameDifferent(Notification<StatusCategoryCanceledNotificationData> notif, string entityName) {
      int length = notif.Data.Entities.Length;
      for(int i = 0; i < length; i++) {
        if(notif.Data.Entities[i].EntityName != entityName) {
          return true;
        }
      }
      return false;
    }

  }

  public class NotificationDataWrapper_Toast : NotificationDataWrapper {
    public float DisplayTimeInSeconds {
      get {
        // Uses the toast mapper's display time when the mapper is a ToastUIMapper, and otherwise 5
        // seconds.
        if(NotificationUIMapper is ToastUIMapper toastMapper) {
          return toastMapper.DisplayTimeInSeconds;
        }
        return 5f;
      }
    }
  }
}
