/*
 * Hands a game save descriptor to the next runtime state; the bootstrapper uses it for automatic
 * save loading.
 */
using System;

using Cyrotor.Mercury.Game;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeStateGameSaveDescriptorParameter : RuntimeStateParameter {
        private readonly GameSaveDescriptor gameSaveDescriptor;

        public RuntimeStateGameSaveDescriptorParameter(GameSaveDescriptor gameSaveDescriptor) {
            this.gameSaveDescriptor = gameSaveDescriptor;
        }

        public GameSaveDescriptor GameSaveDescriptor {
            get {
                return this.gameSaveDescriptor;
            }
        }

        /// <summary>
        /// Reads the descriptor's Title, so a non-null descriptor is expected; e.g.
        /// "RuntimeStateGameSaveDescriptorParameter('My save')".
        /// </summary>
        public override String ToString() {
            return this.GetType().Name + "('" + this.gameSaveDescriptor.Title + "')";
        }
    }
}
