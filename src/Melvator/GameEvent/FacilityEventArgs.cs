/*
 * Event arguments describing a facility by data id and grid column and row, with one flag for
 * rotation and one for a move.
 */
using System;

namespace Melvator.GameEvent {
    //施設設置イベント用
    public class FacilityEventArgs : EventArgs {
        /// <summary>
        /// This overload always sets IsMove to false; the five-argument constructor is the only way
        /// to pass true at construction.
        /// </summary>
        public FacilityEventArgs(string dataId, int col, int row, bool isRotate) {
            this.DataId   = dataId;
            this.Col      = col;
            this.Row      = row;
            this.IsRotate = isRotate;
            this.IsMove   = false;
        }

        public FacilityEventArgs(string dataId, int col, int row, bool isRotate, bool isMove) {
            this.DataId   = dataId;
            this.Col      = col;
            this.Row      = row;
            this.IsRotate = isRotate;
            this.IsMove   = isMove;
        }

        public string DataId {
            get;
            set;
        }

        public int Col {
            get;
            set;
        }

        public int Row {
            get;
            set;
        }

        public bool IsRotate {
            get;
            set;
        }

        public bool IsMove {
            get;
            set;
        }
    }
}
