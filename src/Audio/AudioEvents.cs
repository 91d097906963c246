namespace Cyrotor.Mercury.Audio {
    /// <summary>
    /// Defines a set of custom mercury widely used audio event.
    /// By calling <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/> of an emitter you will
    /// set the appropriate RTPC to feed the desired Interactive Music event.
    /// </summary>
    public static class AudioEvents {
        /// <summary>
        /// Defines the OutGameViewStarted Audio Event id.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString OutGameViewStarted = new StaticString("OutGameViewStarted");
        /// <summary>
        /// Defines the GameEntered Audio Event id.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString GameEntered = new StaticString("GameEntered");
        /// <summary>
        /// Defines the GameStarted Audio Event id.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString GameStarted = new StaticString("GameStarted");
        /// <summary>
        /// Defines the GameLeft Audio Event id.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString GameLeft = new StaticString("GameLeft");
        /// <summary>
        /// Defines the TurnChanged Audio Event id.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString TurnChanged = new StaticString("TurnChanged");
        /// <summary>
        /// The event is identified by this string, not by the field name, so renaming the field
        /// alone keeps the same id.
        /// </summary>
        public static StaticString BattleFocused = new StaticString("BattleFocused");
        public static StaticString BattleUnfocused = new StaticString("BattleUnfocused");
        public static StaticString BattleChangedFocus = new StaticString("BattleChangedFocus");
        /// <summary>
        /// Defines the PlayBattlePlaylist Audio Event id.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString PlayBattlePlaylist = new StaticString("PlayBattlePlaylist");
        /// <summary>
        /// Defines the StopBattlePlaylist Audio Event id.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString StopBattlePlaylist = new StaticString("StopBattlePlaylist");
        /// <summary>
        /// These ids go in pairs, entered and left, so every send of the first needs a matching
        /// send of the second.
        /// </summary>
        public static StaticString FullsScreenWindowEntered = new StaticString("FullsScreenWindowEntered");
        public static StaticString FullsScreenWindowLeft = new StaticString("FullsScreenWindowLeft");
        public static StaticString LightMixWindowEntered = new StaticString("LightMixWindowEntered");
        public static StaticString LightMixWindowLeft = new StaticString("LightMixWindowLeft");
        public static StaticString FullScreenVideoStarted = new StaticString("FullScreenVideoStarted");
        public static StaticString FullScreenVideoEnded = new StaticString("FullScreenVideoEnded");
        /// <summary>
        /// Defines the CivilizationTransitionInstantNotification Audio Event id.
        /// A temporary sound to play when a civilization transition needs to be notified. To be replaced by an actual Music Segment Event.
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString CivilizationTransitionInstantNotification = new StaticString("CivilizationTransitionInstantNotification");
        /// <summary>
        /// Defines the DistrictPlacementCursorClick Audio Event id.
        /// It plays playlist step 0: Success placing a district
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString DistrictPlacementCursorClick = new StaticString("DistrictPlacementCursorClick");
        /// <summary>
        /// Defines the MoveArmyCursorClick Audio Event id.
        /// It plays playlist step 1: Start Moving Army (plays the song)
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString MoveArmyCursorClick = new StaticString("MoveArmyCursorClick");
        /// <summary>
        /// Defines the CutForestCursorClick Audio Event id.
        /// It plays playlist step 1: Start Cutting Forest (plays the song)
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString CutForestCursorClick = new StaticString("CutForestCursorClick");
        /// <summary>
        /// Defines the AttackArmyCursorClick Audio Event id.
        /// It plays playlist step 1: Start Attacking Army (plays the song)
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString AttackArmyCursorClick = new StaticString("AttackArmyCursorClick");
        /// <summary>
        /// Defines the BombardCursorClick Audio Event id.
        /// It plays playlist step 1: Start Bombarding (plays the song)
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString BombardCursorClick = new StaticString("BombardCursorClick");
        /// <summary>
        /// Defines the RansackCursorClick Audio Event id.
        /// It plays playlist step 1: Add Audio event to Ransack Priority in Generate Cursor Audio Event
        /// Use this id with <see cref="Cyrotor.Wwise.Components.AudioEventEmitter.SendAudioEvent(Cyrotor.StaticString)"/>
        /// </summary>
        public static StaticString RansackCursorClick = new StaticString("RansackCursorClick");
        /// <summary>
        /// Defines the SiegeCityCursorClick Audio Event id.
        /// It plays playlist step 1: Play start city siege and Execute Cursor Audio Event
        /// </summary>
        public static StaticString SiegeCityCursorClick = new StaticString("SiegeCityCursorClick");
        /// <summary>
        /// Defines the CampSettlementCursorClick Audio Event id.
        /// It plays playlist step 0: Start settle to create a Camp
        /// </summary>
        public static StaticString CampSettlementCursorClick = new StaticString("CampSettlementCursorClick");
        /// <summary>
        /// Defines the FirstCitySettlementCursorClick Audio Event id.
        /// It plays playlist step 1: Start settle to create a Camp
        /// </summary>
        public static StaticString FirstCitySettlementCursorClick = new StaticString("FirstCitySettlementCursorClick");
        /// <summary>
        /// Defines the AdvancedCitySettlementCursorClick Audio Event id.
        /// It plays playlist step 5: Similar to a Camp
        /// </summary>
        public static StaticString AdvancedCitySettlementCursorClick = new StaticString("AdvancedCitySettlementCursorClick");
        /// <summary>
        /// Played and stopped are a pair; a siren started with the first keeps going until the
        /// second is sent.
        /// </summary>
        public static StaticString CitySirenPlayed = new StaticString("CitySirenPlayed");
        public static StaticString CitySirenStopped = new StaticString("CitySirenStopped");
        /// <summary>
        /// Defines the UnitVoice Audio Event id.
        /// This event will handle the subtitles for the Voice Over when any given unit is selected
        /// </summary>
        public static StaticString UnitVoice = new StaticString("UnitVoice");
        /// <summary>
        /// Defines the CameraSequenceStarted Audio Event id.
        /// This event will handle the subtitles for the Voice Over when the Camera sequence is played
        /// </summary>
        public static StaticString CameraSequenceStarted = new StaticString("CameraSequenceStarted");
        /// <summary>
        /// Showed and hidden are a pair, sent as the end game panel opens and closes.
        /// </summary>
        public static StaticString EndGamePanelShowed = new StaticString("EndGamePanelShowed");
        public static StaticString EndGamePanelHidden = new StaticString("EndGamePanelHidden");
        /// <summary>
        /// Custom event for temporary UBA.
        /// </summary>
        public static StaticString CustomEvent0 = new StaticString("CustomEvent0");
        /// <summary>
        /// Custom event for temporary UBA.
        /// </summary>
        public static StaticString CustomEvent1 = new StaticString("CustomEvent1");
        /// <summary>
        /// Custom event for temporary UBA.
        /// </summary>
        public static StaticString CustomEvent2 = new StaticString("CustomEvent2");
        /// <summary>
        /// Custom event for temporary UBA.
        /// </summary>
        public static StaticString CustomEvent3 = new StaticString("CustomEvent3");
        /// <summary>
        /// Custom event for temporary UBA.
        /// </summary>
        public static StaticString CustomEvent4 = new StaticString("CustomEvent4");
    }
}
