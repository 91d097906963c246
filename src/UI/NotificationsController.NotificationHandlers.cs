/*
 * Turns each kind of game notification into the text and actions the UI shows for it. Title and
 * description methods fetch a UIMapper, either by notification data type, by name or from a
 * project family, and fill its localization template with values taken from the notification
 * payload, such as empire names, resource names or formatted amounts. Focus and click methods move
 * the camera or change the cursor in the presentation layer and report success as a bool. Window
 * getters supply the window the notification opens in. None of the methods read the context
 * argument. The only shared mutable state used is the StringBuilder on GameUtils, which the
 * natural wonder description clears and refills.
 */
namespace Cyrotor.Mercury.UI
{
    public partial class NotificationsController : INotificationsController
    {
        private sealed partial class NotificationHandlers
        {
            /// <summary>
            /// Builds the title for a finished national project. It resolves the empire's display
            /// name from its index and the title of the UIMapper registered for the project family,
            /// then passes both, in that order, to the title template of the mapper registered for
            /// NationalProjectFinishedNotificationData.
            /// </summary>
            internal string GetNationalProjectFinishedTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProjectFinishedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.EmpireIndex);
                // The project family is the lookup key here, so each family gets its own wonder
                // type name inside the same title template.
                string wonderTypeName = Utils.DataUtils.GetUIMapper(notif.Data.Family).Title;
                return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NationalProjectFinishedNotificationData>().Title, empireName, wonderTypeName);
            }

            /// <summary>
            /// The description template gets two arguments: the fame earned as formatted by
            /// FormatAmount, then the ordinal localization key for the project level. ProjectLevel
            /// is used directly as the key into OrdinalLocalizationKeysPerValue, so it must be a
            /// value present in that table. For example, a level of 2 supplies whatever key is
            /// stored for 2.
            /// </summary>
            internal string GetNationalProjectFinishedDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProjectFinishedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NationalProjectFinishedNotificationData>().Description, Utils.FormatUtils.FormatAmount(notif.Data.FameEarned), Utils.FormatUtils.OrdinalLocalizationKeysPerValue[notif.Data.ProjectLevel]);
            }

            /// <summary>
            /// Moves the camera to the stored project position and returns true unconditionally.
            /// </summary>
            internal bool FocusNationalProjectFinished(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProjectFinishedNotificationData> n, Cyrotor.Mercury.UI.NotificationContext c)
            {
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(n.Data.ProjectPosition);
                return true;
            }

            internal Cyrotor.Mercury.UI.IIntrusiveWindow GetNationalProjectFinishedWindow()
            {
                return Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<Cyrotor.Mercury.UI.NotificationImmersiveWindow>();
            }

            /// <summary>
            /// Same steps as the non-owned title, but the template comes from the mapper for the
            /// owned variant, so the wording can differ while the arguments stay the same (empire
            /// name, then wonder type name). Changing the argument order in one method does not
            /// change the other.
            /// </summary>
            internal string GetNationalProjectOwnedFinishedTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProjectOwnedFinishedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.EmpireIndex);
                string wonderTypeName = Utils.DataUtils.GetUIMapper(notif.Data.Family).Title;
                return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NationalProjectOwnedFinishedNotificationData>().Title, empireName, wonderTypeName);
            }

            /// <summary>
            /// Mirrors the non-owned description: fame earned first, ordinal key for ProjectLevel
            /// second, with the same rule that ProjectLevel must be a key in the ordinal table.
            /// </summary>
            internal string GetNationalProjectOwnedFinishedDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProjectOwnedFinishedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NationalProjectOwnedFinishedNotificationData>().Description, Utils.FormatUtils.FormatAmount(notif.Data.FameEarned), Utils.FormatUtils.OrdinalLocalizationKeysPerValue[notif.Data.ProjectLevel]);
            }

            /// <summary>
            /// Same camera move as the non-owned variant, to the project position, and it always
            /// returns true.
            /// </summary>
            internal bool FocusNationalProjectOwnedFinished(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProjectOwnedFinishedNotificationData> n, Cyrotor.Mercury.UI.NotificationContext c)
            {
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(n.Data.ProjectPosition);
                return true;
            }

            /// <summary>
            /// The title template takes no arguments, so the mapper's Title key is localized as it
            /// stands.
            /// </summary>
            internal string GetNoRemainingCityOrArmyTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NoRemainingCityOrArmyNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                string title = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NoRemainingCityOrArmyNotificationData>().Title;
                return Utils.TextUtils.Localize(title);
            }

            /// <summary>
            /// The description's only argument is the display name of the victor empire, resolved
            /// from VictorEmpireIndex.
            /// </summary>
            internal string GetNoRemainingCityOrArmyDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NoRemainingCityOrArmyNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                string description = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NoRemainingCityOrArmyNotificationData>().Description;
                return Utils.TextUtils.Localize(description, Utils.GameUtils.GetEmpireName(notif.Data.VictorEmpireIndex));
            }

            /// <summary>
            /// Clicking does not move the camera. It switches the cursor to diplomatic mode aimed
            /// at the victor empire, then returns true.
            /// </summary>
            internal bool OnNoRemainingCityOrArmyClicked(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NoRemainingCityOrArmyNotificationData> n, Cyrotor.Mercury.UI.NotificationContext c)
            {
                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(n.Data.VictorEmpireIndex);
                return true;
            }

            /// <summary>
            /// Both the title and the description guard against a missing mapper. The cast to
            /// UnityEngine.Object makes the comparison use Unity's overloaded equality, so a
            /// destroyed mapper also counts as null. In that case the method logs an error and
            /// returns error text instead of dereferencing the mapper.
            /// </summary>
            internal string GetGrievanceForgivenTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.GrievanceForgivenNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.GrievanceForgivenNotificationData>();
                if ((UnityEngine.Object)notificationUIMapper == (UnityEngine.Object)null)
                {
                    Cyrotor.Diagnostics.LogError("Invalid UIMapper for 'GrievanceForgivenNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'GrievanceForgivenNotificationData'");
                }

                // The other empire's display name is the only argument to the title template.
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// Uses the same null guard as the title. The description template then receives the
            /// Title of the enum UIMapper for the grievance type as its only argument.
            /// </summary>
            internal string GetGrievanceForgivenDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.GrievanceForgivenNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.GrievanceForgivenNotificationData>();
                if ((UnityEngine.Object)notificationUIMapper == (UnityEngine.Object)null)
                {
                    Cyrotor.Diagnostics.LogError("Invalid UIMapper for 'GrievanceForgivenNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'GrievanceForgivenNotificationData'");
                }

                string title = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.GrievanceType).Title;
                return Utils.TextUtils.Localize(notificationUIMapper.Description, title);
            }

            /// <summary>
            /// The cursor always switches to diplomatic mode aimed at the other empire. The camera
            /// moves only when the tile index gives a valid world position. The method returns true
            /// in both cases.
            /// </summary>
            internal bool FocusGrievanceForgiven(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.GrievanceForgivenNotificationData> n, Cyrotor.Mercury.UI.NotificationContext c)
            {
                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(n.Data.OtherEmpireIndex);
                Cyrotor.Mercury.WorldPosition position = new Cyrotor.Mercury.WorldPosition(n.Data.TileIndex);
                if (position.IsWorldPositionValid())
                {
                    Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(position);
                }

                return true;
            }

            /// <summary>
            /// Returns the immersive notification window, which is the window type every window
            /// getter here returns.
            /// </summary>
            internal Cyrotor.Mercury.UI.IIntrusiveWindow GetGrievanceForgivenWindow()
            {
                return Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<Cyrotor.Mercury.UI.NotificationImmersiveWindow>();
            }

            /// <summary>
            /// Chooses one of three fixed localization keys from the launch probability state. The
            /// key string itself is returned and is not passed through Localize. Any state other
            /// than Impossible, Hard or Easy yields an empty string.
            /// </summary>
            internal string GetSpaceLaunchFailureDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProject_SpaceLaunch_Failure_Data> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                switch (notif.Data.SpaceLaunchProbabilityState)
                {
                    case Cyrotor.Mercury.Interop.SpaceLauchProbabilityStates.Impossible:
                        return "%NationalProject_SpaceLaunch_FailureImpossible_DataDescription";
                    case Cyrotor.Mercury.Interop.SpaceLauchProbabilityStates.Hard:
                        return "%NationalProject_SpaceLaunch_FailureHard_DataDescription";
                    case Cyrotor.Mercury.Interop.SpaceLauchProbabilityStates.Easy:
                        return "%NationalProject_SpaceLaunch_FailureEasy_DataDescription";
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Converts the tile index to a world position and focuses the camera there, at the
            /// screen center ratio (0.5, 0.5). The third argument is a fixed 0.05f, in the same
            /// place where the natural wonder and landmark handlers pass the current ZoomRatio. The
            /// fourth argument is 1f, as in those handlers.
            /// </summary>
            internal bool FocusSpaceLaunchFailure(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProject_SpaceLaunch_Failure_Data> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                UnityEngine.Vector2 screenPositionRatio = new UnityEngine.Vector2(0.5f, 0.5f);
                Cyrotor.Mercury.WorldPosition worldPosition = new Cyrotor.Mercury.WorldPosition(notif.Data.TileIndex);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, screenPositionRatio, 0.05f, 1f);
                return true;
            }

            /// <summary>
            /// Returns the same immersive window type as the other window getters.
            /// </summary>
            internal Cyrotor.Mercury.UI.IIntrusiveWindow GetSpaceLaunchWindow()
            {
                return Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<Cyrotor.Mercury.UI.NotificationImmersiveWindow>();
            }

            /// <summary>
            /// NotFirstSuccess is checked before the probability state and wins over it. For
            /// example, NotFirstSuccess set together with the Easy state returns the NotFirst key.
            /// As with failure, keys are returned unlocalized. Impossible logs an error and returns
            /// an empty string, and unknown states return an empty string without logging.
            /// </summary>
            internal string GetSpaceLaunchSuccessDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProject_SpaceLaunch_Success_Data> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                if (notif.Data.NotFirstSuccess)
                {
                    return "%NationalProject_SpaceLaunch_SuccessNotFirst_DataDescription";
                }

                switch (notif.Data.SpaceLaunchProbabilityState)
                {
                    case Cyrotor.Mercury.Interop.SpaceLauchProbabilityStates.Impossible:
                        Cyrotor.Diagnostics.LogError("[NationalProject] A space launch with impossible probability should not result in a successfull notification");
                        return string.Empty;
                    case Cyrotor.Mercury.Interop.SpaceLauchProbabilityStates.Hard:
                        return "%NationalProject_SpaceLaunch_SuccessHard_DataDescription";
                    case Cyrotor.Mercury.Interop.SpaceLauchProbabilityStates.Easy:
                        return "%NationalProject_SpaceLaunch_SuccessEasy_DataDescription";
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Same focus as the failure handler: the tile index is converted to a world position,
            /// at screen ratio (0.5, 0.5), with 0.05f and 1f.
            /// </summary>
            internal bool FocusSpaceLaunchSuccess(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NationalProject_SpaceLaunch_Success_Data> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                UnityEngine.Vector2 screenPositionRatio = new UnityEngine.Vector2(0.5f, 0.5f);
                Cyrotor.Mercury.WorldPosition worldPosition = new Cyrotor.Mercury.WorldPosition(notif.Data.TileIndex);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, screenPositionRatio, 0.05f, 1f);
                return true;
            }

            /// <summary>
            /// The first discoverer gets a fixed title key. Other empires get the mapper's Title.
            /// Either template receives the wonder's title, looked up from its definition name, as
            /// its single argument. The mapper is fetched even when the fixed key is used.
            /// </summary>
            internal string GetNaturalWonderDiscoveredTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NaturalWonderDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NaturalWonderDiscoveredNotificationData>();
                string title = notif.Data.IsFirstToDiscover ? "%NaturalWonderDiscoveredFirstTitle" : notificationUIMapper.Title;
                return Utils.TextUtils.Localize(title, Utils.DataUtils.GetTitle(notif.Data.NaturalWonderDefinitionName));
            }

            /// <summary>
            /// Builds the base description from the same first-discoverer switch as the title, then
            /// appends a sentence listing any gains. Only gains above zero are listed.
            /// </summary>
            internal string GetNaturalWonderDiscoveredDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NaturalWonderDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.NaturalWonderDiscoveredNotificationData>();
                // The StringBuilder is shared through GameUtils. Clearing it first keeps text left
                // by another user out of the rewards string.
                Utils.GameUtils.StringBuilder.Clear();

                // Fame is appended only when it is strictly positive. It goes through the current
                // empire's ComputeFameRewardWithBonus before formatting, so the shown value is the
                // bonus-adjusted one, not the raw FameGain.
                if (notif.Data.FameGain > Cyrotor.FixedPoint.Zero)
                {
                    Cyrotor.FixedPoint fameGain = Utils.GameUtils.GetCurrentEmpireInfo().ComputeFameRewardWithBonus(notif.Data.FameGain);
                    Utils.GameUtils.StringBuilder.Append(Utils.FormatUtils.FormatCost(fameGain, UIResourceType.Fame));
                }

                if (notif.Data.ScienceGain > Cyrotor.FixedPoint.Zero)
                {
                    // A space is written only when fame text already precedes the science text.
                    // Fame 0 with science 5 gives just the science cost. Both positive gives the
                    // fame cost, a space, then the science cost.
                    if (Utils.GameUtils.StringBuilder.Length > 0)
                    {
                        Utils.GameUtils.StringBuilder.Append(" ");
                    }

                    Utils.GameUtils.StringBuilder.Append(Utils.FormatUtils.FormatCost(notif.Data.ScienceGain, UIResourceType.Science));
                }

                // When both gains are zero or below, rewards is empty. The gains sentence then
                // stays empty, and the base description is returned alone.
                string rewards = Utils.GameUtils.StringBuilder.ToString();
                // The gains sentence is built from the gains-format key, with the combined rewards
                // string as its one parameter.
                string gainsSentence = string.IsNullOrEmpty(rewards) ? string.Empty : Utils.TextUtils.StartLocalize("%NaturalWonderDiscoveredGainsFormat").AddParam(rewards).Translate("You gained {0}");
                // Uses the same first-discoverer rule as the title: a fixed key for the first
                // discoverer, otherwise the mapper's Description. The wonder title is the single
                // template argument.
                string descriptionKey = notif.Data.IsFirstToDiscover ? "%NaturalWonderDiscoveredFirstDescription" : notificationUIMapper.Description;
                string baseDescription = Utils.TextUtils.Localize(descriptionKey, Utils.DataUtils.GetTitle(notif.Data.NaturalWonderDefinitionName));
                // The base text and the gains sentence are joined with one space only when a gains
                // sentence exists, so there is never a trailing space.
                if (!string.IsNullOrEmpty(gainsSentence))
                {
                    return baseDescription + " " + gainsSentence;
                }

                return baseDescription;
            }

            /// <summary>
            /// Gives the narrator a natural wonder entry, identified by the wonder's definition
            /// name.
            /// </summary>
            internal Cyrotor.Mercury.UI.NarratorData GetNaturalWonderDiscoveredNarratorData(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NaturalWonderDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return new NarratorData
                {
                    EntryType = Cyrotor.Mercury.Data.Simulation.NarratorEntryType.NaturalWonder,
                    Name = notif.Data.NaturalWonderDefinitionName
                };
            }

            /// <summary>
            /// Reads the current ZoomRatio and passes it back, so the camera recenters without
            /// changing zoom. The screen ratio is (0.5, 0.5).
            /// </summary>
            internal bool FocusNaturalWonderDiscovered(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NaturalWonderDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                float zoomRatio = Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio;
                UnityEngine.Vector2 screenPositionRatio = new UnityEngine.Vector2(0.5f, 0.5f);
                // The ref local points into the presentation snapshot's array without copying the
                // struct. NaturalWonderInfoIndex must be a valid index into that array.
                ref Cyrotor.Mercury.Interop.NaturalWonderInfo naturalWonderInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo.Data[notif.Data.NaturalWonderInfoIndex];
                // The camera target is the barycenter of all world positions the wonder covers,
                // not any single tile.
                UnityEngine.Vector3 cameraFocusPosition = Cyrotor.Mercury.Presentation.Presentation.PresentationWorldController.GetWorldPositionsBarycenter(naturalWonderInfo.WorldPositions, true);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(cameraFocusPosition, screenPositionRatio, zoomRatio, 1f);
                return true;
            }

            /// <summary>
            /// The mapper depends on IsFirstToDiscover. The first discoverer's mapper is looked up
            /// by the name held in NotificationsController.landmarkDiscoveredFirstUiMapperName, and
            /// the other by data type. LocalizedName is passed as the single title argument.
            /// </summary>
            internal string GetLandmarkDiscoveredTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.LandmarkDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper;
                if (notif.Data.IsFirstToDiscover)
                {
                    notificationUIMapper = Utils.DataUtils.GetUIMapper(NotificationsController.landmarkDiscoveredFirstUiMapperName);
                }
                else
                {
                    notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.LandmarkDiscoveredNotificationData>();
                }

                return Utils.TextUtils.Localize(notificationUIMapper.Title, notif.Data.LocalizedName);
            }

            /// <summary>
            /// Works out a terrain label from the landmark type, then fills one of two templates
            /// that take different argument lists.
            /// </summary>
            internal string GetLandmarkDiscoveredDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.LandmarkDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper;

                string defaultTerrainTypeTitle = string.Empty;
                // Tile landmarks use the title of their own terrain type. Edge landmarks use the
                // River title, and vertex landmarks the mountain terrain title. Any other type
                // leaves the label empty.
                if (notif.Data.Type == Cyrotor.Mercury.Data.World.LandmarkTypes.Tile)
                {
                    defaultTerrainTypeTitle = Utils.DataUtils.GetTitle(notif.Data.TerrainTypeName);
                }
                else if (notif.Data.Type == Cyrotor.Mercury.Data.World.LandmarkTypes.Edge)
                {
                    defaultTerrainTypeTitle = Utils.DataUtils.GetTitle(new Cyrotor.StaticString("River"));
                }
                else if (notif.Data.Type == Cyrotor.Mercury.Data.World.LandmarkTypes.Vertex)
                {
                    defaultTerrainTypeTitle = Utils.DataUtils.GetTitle(new Cyrotor.StaticString("TerrainType_Mountain"));
                }

                // The first discoverer's template takes two arguments: the terrain label, then the
                // landmark name.
                if (notif.Data.IsFirstToDiscover)
                {
                    notificationUIMapper = Utils.DataUtils.GetUIMapper(NotificationsController.landmarkDiscoveredFirstUiMapperName);
                    return Utils.TextUtils.Localize(notificationUIMapper.Description, defaultTerrainTypeTitle, notif.Data.LocalizedName);
                }

                notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.LandmarkDiscoveredNotificationData>();
                // The template for other empires takes three arguments: the first discoverer's
                // empire name, the terrain label, then the landmark name. Its placeholders are
                // therefore offset by one from the first-discoverer template.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, Utils.GameUtils.GetEmpireName(notif.Data.FirstDiscovererEmpireIndex), defaultTerrainTypeTitle, notif.Data.LocalizedName);
            }

            /// <summary>
            /// Picks the mapper by the same IsFirstToDiscover rule as the title and description, so
            /// the background matches the text shown.
            /// </summary>
            internal Cyrotor.UI.UITexture GetLandmarkDiscoveredBackground(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.LandmarkDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper;
                if (notif.Data.IsFirstToDiscover)
                {
                    notificationUIMapper = Utils.DataUtils.GetUIMapper(NotificationsController.landmarkDiscoveredFirstUiMapperName);
                }
                else
                {
                    notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.LandmarkDiscoveredNotificationData>();
                }

                // The background is the image stored under the NotificationBackground key of
                // whichever mapper was chosen.
                return notificationUIMapper.GetImage(new Cyrotor.StaticString("NotificationBackground"));
            }

            /// <summary>
            /// Same approach as the natural wonder focus: it keeps the current zoom and targets the
            /// barycenter of the landmark's world positions. LandmarkIndex must be a valid index
            /// into the snapshot's landmark array, which is read by ref without a copy.
            /// </summary>
            internal bool FocusLandmarkDiscovered(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.LandmarkDiscoveredNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                float zoomRatio = Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio;
                UnityEngine.Vector2 screenPositionRatio = new UnityEngine.Vector2(0.5f, 0.5f);
                ref Cyrotor.Mercury.Interop.LandmarkInfo landmarkInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LandmarkInfo.Data[notif.Data.LandmarkIndex];
                UnityEngine.Vector3 cameraFocusPosition = Cyrotor.Mercury.Presentation.Presentation.PresentationWorldController.GetWorldPositionsBarycenter(landmarkInfo.WorldPositions, true);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(cameraFocusPosition, screenPositionRatio, zoomRatio, 1f);
                return true;
            }

            /// <summary>
            /// Guards the notification mapper the same way as the grievance handlers. It then fills
            /// the description with three values: the investing empire's name, the resource label
            /// and the formatted MoneyGained.
            /// </summary>
            internal string GetResourceInvestmentDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherEmpireInvestedInYourResourceNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.OtherEmpireInvestedInYourResourceNotificationData>();
                if ((UnityEngine.Object)notificationUIMapper == (UnityEngine.Object)null)
                {
                    Cyrotor.Diagnostics.LogError("Invalid UIMapper for 'OtherEmpireInvestedInYourResourceNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'OtherEmpireInvestedInYourResourceNotificationData'");
                }

                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                Cyrotor.UI.UIMapper resourceUIMapper = Utils.GameUtils.Resources.GetUIMapper(notif.Data.ResourceType);
                // With a resource mapper, the label is its Symbol, a space, then its localized
                // Title. Without one, the label is error text built from "Resource " followed by
                // the ResourceType's string form. So a missing resource mapper degrades only this
                // one argument.
                string resourceName = (UnityEngine.Object)resourceUIMapper != (UnityEngine.Object)null ? resourceUIMapper.Symbol + " " + Utils.TextUtils.Localize(resourceUIMapper.Title) : Utils.TextUtils.ErrorText($"Resource {notif.Data.ResourceType}");
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, resourceName, Utils.FormatUtils.FormatAmount(notif.Data.MoneyGained));
            }

            /// <summary>
            /// Always reports that focusing is possible. The focus method itself never fails.
            /// </summary>
            internal bool CanFocusResourceInvestment(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherEmpireInvestedInYourResourceNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return true;
            }

            /// <summary>
            /// Converts the tile index to a world position and focuses there with the default
            /// camera arguments, returning true.
            /// </summary>
            internal bool FocusResourceInvestment(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherEmpireInvestedInYourResourceNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.Mercury.WorldPosition worldPosition = new Cyrotor.Mercury.WorldPosition(notif.Data.TileIndex);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition);
                return true;
            }

            /// <summary>
            /// Follows the investment description, including the mapper guard and the resource
            /// label fallback, but the template takes only two arguments: empire name, then
            /// resource label.
            /// </summary>
            internal string GetResourceDepositBoughtDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherEmpireBoughtYouAResourceDepositNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.OtherEmpireBoughtYouAResourceDepositNotificationData>();
                if ((UnityEngine.Object)notificationUIMapper == (UnityEngine.Object)null)
                {
                    Cyrotor.Diagnostics.LogError("Invalid UIMapper for 'OtherEmpireBoughtYouAResourceDepositNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'OtherEmpireBoughtYouAResourceDepositNotificationData'");
                }

                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                Cyrotor.UI.UIMapper resourceUIMapper = Utils.GameUtils.Resources.GetUIMapper(notif.Data.ResourceType);
                string resourceName = (UnityEngine.Object)resourceUIMapper != (UnityEngine.Object)null ? resourceUIMapper.Symbol + " " + Utils.TextUtils.Localize(resourceUIMapper.Title) : Utils.TextUtils.ErrorText($"Resource {notif.Data.ResourceType}");
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, resourceName);
            }

            /// <summary>
            /// Always reports that focusing is possible.
            /// </summary>
            internal bool CanFocusResourceDepositBought(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherEmpireBoughtYouAResourceDepositNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return true;
            }

            /// <summary>
            /// Same tile-based camera move as the investment focus, and it always returns true.
            /// </summary>
            internal bool FocusResourceDepositBought(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherEmpireBoughtYouAResourceDepositNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.Mercury.WorldPosition worldPosition = new Cyrotor.Mercury.WorldPosition(notif.Data.TileIndex);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition);
                return true;
            }

            /// <summary>
            /// The resigned player is shown by the PlayerName carried in the payload, not by a name
            /// looked up from an empire index. A missing mapper yields logged error text.
            /// </summary>
            internal string GetOtherEmpireResignedDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherEmpireResignedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.OtherEmpireResignedNotificationData>();
                if ((UnityEngine.Object)notificationUIMapper == (UnityEngine.Object)null)
                {
                    Cyrotor.Diagnostics.LogError("Invalid UIMapper for 'OtherEmpireResignedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'OtherEmpireResignedNotificationData'");
                }

                return Utils.TextUtils.Localize(notificationUIMapper.Description, notif.Data.PlayerName);
            }

            internal Cyrotor.Mercury.UI.IIntrusiveWindow GetOtherEmpireResignedWindow()
            {
                return Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<Cyrotor.Mercury.UI.NotificationImmersiveWindow>();
            }

            /// <summary>
            /// Chooses the description key from the era and faction change, then fills it with
            /// three arguments: the era name, the previous faction's title and the new faction's
            /// title.
            /// </summary>
            internal string GetOtherFactionEvolutionDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.OtherFactionEvolutionNotification> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.Mercury.Data.Simulation.FactionDefinition otherFactionDefinition = Utils.GameUtils.GetFactionDefinition(notif.Data.OtherFactionDefinitionName);
                Cyrotor.Mercury.Data.Simulation.FactionDefinition previousOtherFactionDefinition = Utils.GameUtils.GetFactionDefinition(notif.Data.PreviousOtherFactionDefinitionName);
                // The era comes from the new faction's definition, so the text names the era being
                // entered.
                Cyrotor.Mercury.Data.Simulation.EraDefinition nextEraDefinition = otherFactionDefinition.EraDefinition;
                Cyrotor.Mercury.UI.EraUIMapper factionEraUIMapper = Utils.DataUtils.GetUIMapper<Cyrotor.Mercury.UI.EraUIMapper>(nextEraDefinition.Name);
                var notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.OtherFactionEvolutionNotification>();
                string messageKey = notificationUIMapper.Description;
                // When the new faction's era has EraIndex 1, a dedicated key replaces the mapper's
                // Description.
                if (nextEraDefinition.EraIndex == 1)
                {
                    messageKey = "%OtherFactionEvolutionNotificationDescriptionEra0";
                }

                // When the previous and new faction definitions are the same object, the transcend
                // key is used. Because this check comes after the era check, it overrides the era
                // key as well. For example, the same faction with an era index of 1 still gets the
                // transcend text.
                if ((UnityEngine.Object)otherFactionDefinition == (UnityEngine.Object)previousOtherFactionDefinition)
                {
                    messageKey = "%OtherFactionTranscendNotificationDescription";
                }

                // The era argument prefers the EraFullName from the era's UIMapper. When that
                // mapper is missing, it falls back to the localized title of the era definition's
                // name.
                return Utils.TextUtils.Localize(messageKey, factionEraUIMapper?.EraFullName ?? Utils.DataUtils.GetLocalizedTitle(nextEraDefinition.Name), Utils.DataUtils.GetLocalizedTitle(previousOtherFactionDefinition.Name), Utils.DataUtils.GetLocalizedTitle(otherFactionDefinition.Name));
            }

            /// <summary>
            /// Returns the same immersive window type as the other window getters.
            /// </summary>
            internal Cyrotor.Mercury.UI.IIntrusiveWindow GetOtherFactionEvolutionWindow()
            {
                return Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<Cyrotor.Mercury.UI.NotificationImmersiveWindow>();
            }

            /// <summary>
            /// The template gets three arguments: the applied status title, the top polluter's
            /// empire name, and the fame gained formatted with floor rounding. For example, a
            /// fractional gain is shown rounded down.
            /// </summary>
            internal string GetPollutionAtmosphereFirstTimeDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PollutionAtmosphereIncreasedFirstTimeNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.PollutionAtmosphereIncreasedFirstTimeNotificationData>().Description, Utils.DataUtils.GetTitle(notif.Data.AppliedStatusName), Utils.GameUtils.GetEmpireName(notif.Data.TopPolluterIndex), Utils.FormatUtils.FormatAmount(notif.Data.FameGained, true, Cyrotor.Mercury.UI.Helpers.Rounding.Floor));
            }

            /// <summary>
            /// Same as the first-time description without the fame argument: status title, then top
            /// polluter name.
            /// </summary>
            internal string GetPollutionAtmosphereDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PollutionAtmosphereIncreasedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.PollutionAtmosphereIncreasedNotificationData>().Description, Utils.DataUtils.GetTitle(notif.Data.AppliedStatusName), Utils.GameUtils.GetEmpireName(notif.Data.TopPolluterIndex));
            }

            /// <summary>
            /// Always reports that focusing is possible, even though the focus method returns false
            /// when the territory index is negative.
            /// </summary>
            internal bool CanFocusPollutionTerritory(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PollutionTerritoryIncreasedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return true;
            }

            internal bool FocusPollutionTerritory(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PollutionTerritoryIncreasedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                // A negative index means there is no territory to show. Returning false here
                // avoids indexing TerritoryInfo with it and leaves the camera unmoved.
                if (notif.Data.TerritoryIndex < 0)
                {
                    return false;
                }

                Cyrotor.Mercury.WorldPosition visualCenter = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.TerritoryInfo[notif.Data.TerritoryIndex].VisualCenter;
                // Centers on the territory's stored visual center with CenterCameraAt, which takes
                // no screen ratio or zoom arguments.
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(visualCenter);
                return true;
            }

            /// <summary>
            /// Fills the description with the territory's name from its index, then the title of
            /// the applied status.
            /// </summary>
            internal string GetPollutionTerritoryDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PollutionTerritoryIncreasedNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.PollutionTerritoryIncreasedNotificationData>();
                return Utils.TextUtils.Localize(notificationUIMapper.Description, Utils.GameUtils.GetTerritoryName(notif.Data.TerritoryIndex), Utils.DataUtils.GetTitle(notif.Data.StatusApplied));
            }

            /// <summary>
            /// The settlement name is returned as the title directly, without any localization.
            /// </summary>
            internal string GetPopulationGainTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationGainNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return notif.Data.SettlementName;
            }

            internal string GetPopulationGainDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationGainNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.PopulationGainNotificationData>();
                // The population gain is converted to float before being passed as the second
                // template argument, after the settlement name.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, notif.Data.SettlementName, (float)notif.Data.PopulationGain);
            }

            /// <summary>
            /// Focuses on the settlement position at screen ratio (0.5, 0.5) with the same fixed
            /// 0.05f and 1f arguments as the space launch handlers, and returns true.
            /// </summary>
            internal bool FocusPopulationGain(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationGainNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                UnityEngine.Vector2 screenPositionRatio = new UnityEngine.Vector2(0.5f, 0.5f);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(notif.Data.SettlementPosition, screenPositionRatio, 0.05f, 1f);
                return true;
            }

            /// <summary>
            /// As with population gain, the title is the raw settlement name.
            /// </summary>
            internal string GetPopulationLossMigrationTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationLossMigrationNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                return notif.Data.SettlementName;
            }

            internal string GetPopulationLossMigrationDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationLossMigrationNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.PopulationLossMigrationNotificationData>();
                // The migration loss is converted to float and passed after the settlement name,
                // matching the argument order of the gain description.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, notif.Data.SettlementName, (float)notif.Data.PopulationLoss);
            }

            /// <summary>
            /// Uses the same settlement focus as population gain.
            /// </summary>
            internal bool FocusPopulationLossMigration(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationLossMigrationNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                UnityEngine.Vector2 screenPositionRatio = new UnityEngine.Vector2(0.5f, 0.5f);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(notif.Data.SettlementPosition, screenPositionRatio, 0.05f, 1f);
                return true;
            }

            internal string GetPopulationLossStarvationTitle(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationLossStarvationNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                // The title is the raw settlement name here too.
                return notif.Data.SettlementName;
            }

            internal string GetPopulationLossStarvationDescription(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationLossStarvationNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<Cyrotor.Mercury.Interop.PopulationLossStarvationNotificationData>();
                // The starvation loss is converted to float and passed after the settlement name.
                // The template comes from the starvation mapper, so only the wording differs from
                // the migration case.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, notif.Data.SettlementName, (float)notif.Data.PopulationLoss);
            }

            /// <summary>
            /// Uses the same settlement focus as the other population handlers, and it always
            /// returns true.
            /// </summary>
            internal bool FocusPopulationLossStarvation(Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.PopulationLossStarvationNotificationData> notif, Cyrotor.Mercury.UI.NotificationContext context)
            {
                UnityEngine.Vector2 screenPositionRatio = new UnityEngine.Vector2(0.5f, 0.5f);
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(notif.Data.SettlementPosition, screenPositionRatio, 0.05f, 1f);
                return true;
            }
        }
    }
}
