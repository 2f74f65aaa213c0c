/*
 * Pen facility that holds livestock and places them. Awake reads its direct children by name as
 * wander points, the two corners of the drop area and no-drop tiles. Animals take wander targets
 * from GetMovePosition in turn, and a dragged animal is accepted through IsLandable and placed by
 * GetLandablePosition. A click, outside edit mode, harvests one finished product if any, otherwise
 * opens the pen menu, or the livestock shop when the pen is empty. A floating product list created
 * in Start follows the plate, is refreshed by UpdateProductList and is destroyed with the pen.
 */
using Melvator.Farm;
using Melvator.Farm.Unit;
using Melvator.Log;
using Melvator.Model;
using Melvator.Tutorial;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.Data;
using System.Collections.Generic;

using UnityEngine;

namespace Melvator
{
    namespace Farm
    {
        public class Cage : Facility
        {
            /// <summary>
            /// Looked up as the child "Plate" in Start, falling back to the pen's own transform;
            /// the floating list is shown on it.
            /// </summary>
            public Transform plate;

            /// <summary>
            /// Next wander point to hand out; starts at a random point in Awake and wraps at the
            /// end of points.
            /// </summary>
            int pointIdx;
            List<Transform> points;

            List<CageObstalceTile> ObstaclePoints;

            /// <summary>
            /// One list instance is handed to every unit in the pen, so clearing or filling it here
            /// changes what all of them see.
            /// </summary>
            List<FarmUnit> neighbors;

            Transform DropAcceptSpaceLB;
            Transform DropAcceptSpaceRT;

            FloatingProductList listUI;

            /// <summary>
            /// Largest random offset GetLandablePosition adds from the nearest point.
            /// </summary>
            readonly float distanceToPoint = 0.7f;


            // 창고 UI를 표시할지 여부
            public bool ShowStorageUI { get; set; }
            // 창고가 가득찼을 때, 메시지 출력을 위한 속성들
            public bool ShowMsg { get; set; }
            /// <summary>
            /// Set from outside the shown code; ShowMsg decides whether a harvest click stops there
            /// or goes on to the menu.
            /// </summary>
            public float MsgTime { get; set; }

            private void Awake()
            {
                points = new List<Transform>();
                ObstaclePoints = new List<CageObstalceTile>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    if (null == child)
                        continue;

                    // Names must match exactly and only direct children are read; several children
                    // may be called "Point" or "Obstacle", while a repeated corner name keeps the
                    // last one.
                    if (child.name.Equals("Point"))
                        points.Add(child.GetComponent<Transform>());
                    else if (child.name.Equals("DropAcceptSpaceLB"))
                        DropAcceptSpaceLB = child.GetComponent<Transform>();
                    else if (child.name.Equals("DropAcceptSpaceRT"))
                        DropAcceptSpaceRT = child.GetComponent<Transform>();
                    else if (child.name.Equals("Obstacle")) // 놓을 수 없는 공간..
                        ObstaclePoints.Add(child.GetComponent<CageObstalceTile>());
                }

                // With no points, Random.Range(0, 0) returns 0, and GetMovePosition never indexes
                // the empty list.
                pointIdx = Random.Range(0, points.Count);
            }

            private void Start()
            {
                // If the prefab is missing the method returns before plate is looked up and before
                // ShowStorageUI is turned on.
                GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/FloatingLivestockProductList.prefab");
                if (null == prefab)
                    return;

                GameObject go = Instantiate(prefab) as GameObject;
                plate = transform.Find("Plate");
                if(plate == null)
                {
                    plate = transform;
                }

                listUI = go.GetComponent<FloatingProductList>();
                listUI.Show(plate.gameObject);

                // 창고 사용
                ShowStorageUI = true;
                // 창고 가득찼을 때 메시지 보여줌 false
                ShowMsg = false;
            }
            /// <summary>
            /// Round-robin: with three points and pointIdx 2, it returns points[2] and resets
            /// pointIdx to 0; with no points the pen's own position is returned.
            /// </summary>
            public Vector3 GetMovePosition()
            {
                if (points.Count == 0)
                    return transform.position;

                Transform next = points[pointIdx];
                pointIdx++;
                if (pointIdx == points.Count)
                    pointIdx = 0;

                return next.position;
            }

            /// <summary>
            /// Rebuilds the shared neighbor list from Model.Livestocks, skipping ids not on the
            /// terrain, facilities that are not Livestock and livestock without a FarmUnit; each
            /// unit's list includes itself.
            /// </summary>
            public void UpdateNeighbors()
            {
                if(neighbors == null)
                    neighbors = new List<FarmUnit>();
                else
                    neighbors.Clear();
                for (int i = 0; i < this.Model.Livestocks.Count; i++)
                {
                    string livestockId = this.Model.Livestocks[i];
                    if (!Farm.Instance.Terrain.Facilities.ContainsKey(livestockId))
                        continue;

                    Livestock livestock = Farm.Instance.Terrain.Facilities[livestockId] as Livestock;
                    if (null == livestock)
                        continue;

                    FarmUnit unit = livestock.GetComponent<FarmUnit>();
                    if (null == unit)
                        continue;

                    neighbors.Add(unit);
                    unit.neighbors = neighbors;
                }
            }

            /// <summary>
            /// Returns false when the position is closer than CageObstalceTile.Distance to any
            /// obstacle tile, and true when it is clear of all of them.
            /// </summary>
            private bool CheckObstaclePoint(Vector3 livestockpos)
            {
                for (int i = 0; i < ObstaclePoints.Count; i++)
                {
                    CageObstalceTile tile = ObstaclePoints[i];
                    if (null == tile)
                        continue;
                    if (tile.CheckInObstacle(livestockpos))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Inclusive rectangle test on x and z: unrotated, LB has the smaller x and larger z,
            /// so with LB (0,0,5) and RT (4,0,1) the point (2,0,3) is accepted; rotated, every
            /// comparison flips. Both corners must exist, which IsLandable checks before calling.
            /// </summary>
            public bool CheckDropAcceptPoint(Vector3 livestockpos)
            {
                if (false == IsRotate)
                {
                    if (DropAcceptSpaceLB.position.x <= livestockpos.x && DropAcceptSpaceLB.position.z >= livestockpos.z)
                    {
                        if (DropAcceptSpaceRT.position.x >= livestockpos.x && DropAcceptSpaceRT.position.z <= livestockpos.z)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (DropAcceptSpaceLB.position.x >= livestockpos.x && DropAcceptSpaceLB.position.z <= livestockpos.z)
                    {
                        if (DropAcceptSpaceRT.position.x <= livestockpos.x && DropAcceptSpaceRT.position.z >= livestockpos.z)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Order: the animal's first string parameter must equal this pen's DataId; a pen with
            /// no points takes any spot; otherwise the corners must exist, no obstacle tile may be
            /// near, and the point must be inside the drop rectangle.
            /// </summary>
            public bool IsLandable(Livestock livestock)
            {
                if (DataId != livestock.Data.StrParams[0])
                    return false;

                if (points.Count == 0)
                    return true;

                if (null == DropAcceptSpaceLB || null == DropAcceptSpaceRT)
                    return false;

                Vector3 livestockpos = livestock.transform.position;

                //길에 있는 타일에 속해있는지 확인
                if (!CheckObstaclePoint(livestockpos))
                    return false;

                return CheckDropAcceptPoint(livestockpos);
            }
            /// <summary>
            /// First integer parameter of the pen data, or 0 when there is no data or no parameter.
            /// </summary>
            public int Capacity
            {
                get
                {
                    if (Data == null || Data.IntParams.Count == 0)
                        return 0;

                    return Data.IntParams[0];
                }
            }
            /// <summary>
            /// A pen with no model counts as full, and one with capacity 0 is always full.
            /// </summary>
            public bool IsFull
            {
                get
                {
                    if (Model == null)
                        return true;
        
                    return Capacity <= Model.Livestocks.Count;
                }
            }
            /// <summary>
            /// Returns Vector3.zero when the animal's type does not match or there are no points;
            /// otherwise it starts at the nearest point and steps up to 0.7 toward the animal:
            /// nearest (0,0,0), animal (3,0,4), dir (0.6,0,0.8), offset 0.5 gives (0.3,0,0.4).
            /// </summary>
            public Vector3 GetLandablePosition(Livestock livestock)
            {
                if (DataId != livestock.Data.StrParams[0] || points.Count == 0)
                    return Vector3.zero;

                float minVal = Vector3.Distance(points[0].position, livestock.transform.position);
                int minIdx = 0;
                for (int i = 1; i < points.Count; i++)
                {
                    float dist = Vector3.Distance(points[i].position, livestock.transform.position);
                    if (dist < minVal)
                    {
                        minVal = dist;
                        minIdx = i;
                    }
                }
                float rand = Random.Range(0, distanceToPoint);
                Vector3 dir = (livestock.transform.position - points[minIdx].position).normalized;
                Vector3 pos = points[minIdx].position + dir * rand;
                return pos;
            }
            
            /// <summary>
            /// Lets other objects trigger the same click handling as a direct click.
            /// </summary>
            public void OnClickFromOutside()
            {
                OnClick();
            }

            /// <summary>
            /// Checks run in order: a pending purchase ignores the click, edit mode hands it to the
            /// base facility, then tutorial blocking, visiting and floating each stop it.
            /// </summary>
            void OnClick()
            {
                if (waitServerBuy)
                    return;

                if (Farm.Instance.EditModeMgr.IsOnEditMode())
                {
                    base.OnClick();
                    return;
                }

                if (!Tutorial.Tutorial.Instance.IsEnable(this))
                    return;

                if (User.Instance.IsVisiting)
                    return;


                if (IsFloating)
                    return;

                // 생산이 완료되어 아이템을 거두는 중에는 창고 UI를 숨김
                if (Gather() && !ShowMsg)
                {
                    UnityUtils.MainCamera.Instance.IsGather = true;
                    return;
                }
                else
                    UnityUtils.MainCamera.Instance.IsGather = false;

                // Reached when nothing was harvested, or when ShowMsg is set even after a harvest;
                // the camera's IsGather was cleared just before.
                if (Model.Livestocks.Count > 0)
                {
                    StaticObjects.Instance.FirstProduce = true;
                    ShowMenu(false);


                }
                else
                {
                    FarmUI.Instance.ShowShop(Melvator.Data.ShopType.Livestock);

                    FloatingUI.Instance.HideAll();
                    // Moves the camera toward the pen's local point (-1, 0, -1) converted to world
                    // space, after the shop opens and floating UI is hidden.
                    UnityUtils.MainCamera.Instance.MoveTo( this.transform.TransformPoint(-1, 0, -1), 0.8f);

                    
                }
            }

            /// <summary>
            /// Scans the pen's animals: facilityId ends up as the last found animal's DataId,
            /// target starts as the first one, and when the click did not come from an animal it
            /// moves to the in-progress animal with the least remaining time, so remaining times 30
            /// and 10 pick the 10.
            /// </summary>
            public void ShowMenu(bool isLivestockTouched = true)
            {
                bool noAnimal = false;
                bool readyToHarvest = false;

                string facilityId = string.Empty;
                Livestock target = null;
                int minRemainTime = int.MaxValue;
                foreach (string livestockId in Model.Livestocks)
                {
                    Facility livestockFacility;
                    if (!Farm.Instance.Terrain.Facilities.TryGetValue(livestockId, out livestockFacility))
                        continue;

                    // Assumes every terrain entry for a pen id has a Livestock component, since
                    // DataId is read without a check.
                    Livestock livestock = livestockFacility.GetComponent<Livestock>();

                    facilityId = livestock.DataId;

                    if (target == null)
                        target = livestock;

                    if (livestock.State == FacilityState.Idle)
                        noAnimal = true;
                    else if (livestock.State == FacilityState.Complete)
                    {
                        readyToHarvest = true;
                    }
                    else if (!isLivestockTouched && livestock.State == FacilityState.InProgress)
                    {
                        // 하나라도 생산 중이면 eatShow로 float 되도록
                        if (livestock.GetRemainTime() < minRemainTime)
                        {
                            minRemainTime = livestock.GetRemainTime();
                            target = livestock;
                        }
                    }
                }

                FloatingMenu floatingMenu = FloatingUI.Instance.menu;

                List<string> materials = new List<string>();
                // When any animal slot is empty, the menu gets the material ids of the first item
                // whose FacilityId matches facilityId; otherwise the list stays empty.
                if (noAnimal)
                {
                    JsonStore<ItemData> items = ConstData.Instance.Item;
                    foreach (KeyValuePair<string, ItemData> kv in items)
                    {
                        if (kv.Value.FacilityId == facilityId)
                        {
                            foreach (CountData material in kv.Value.Materials)
                                materials.Add(material.DataId);

                            break;
                        }
                    }
                }

                floatingMenu.Show(this, ObjectId, materials);
                // The progress display is shown only when the menu was opened from the pen itself.
                if (!isLivestockTouched && target != null)
                {
                    target.ShowProgress();
                }
            }

            void OnDestroy()
            {
                if (null != listUI)
                    Destroy(listUI.gameObject);
            }
            /// <summary>
            /// Sends the first Producing id of every animal whose production is complete; animals
            /// not on the terrain or producing nothing are skipped, and nothing happens while
            /// visiting.
            /// </summary>
            public void UpdateProductList()
            {
                if (User.Instance.IsVisiting)
                    return;

                // 생산이 완료된 동물들의 도감 Data ID 목록 전달
                List<string> products = new List<string>();
                foreach (string livestockId in Model.Livestocks)
                {
                    if (!Farm.Instance.Terrain.Facilities.ContainsKey(livestockId))
                        continue;

                    Facility livestock = Farm.Instance.Terrain.Facilities[livestockId];
                    if (livestock.Model.Producing.Count == 0)
                        continue;

                    if (livestock.Model.GetLivestockState() == FacilityState.Complete)
                        products.Add(livestock.Model.Producing[0]);
                }
                if(listUI != null)
                    listUI.Refresh(products);
            }

            /// <summary>
            /// Harvests at most one animal per call, the first complete one in Model.Livestocks
            /// order, and returns true; only when none is complete is the floating list cleared
            /// with null.
            /// </summary>
            public bool Gather()
            {
                if (Model == null || Model.Livestocks == null)
                    return false;

                foreach (string livestockId in Model.Livestocks)
                {
                    Facility livestock;
                    if (!Farm.Instance.Terrain.Facilities.TryGetValue(livestockId, out livestock))
                        continue;
                    if (livestock == null)
                        continue;
                    Livestock item = livestock.GetComponent<Livestock>();
                    if (item == null)
                        continue;
                    if (item.State == FacilityState.Complete)
                    {
                        item.Gather();
                        return true;
                    }
                }

                if(listUI != null)
                    listUI.Refresh(null);

                return false;
            }
        }
    }
}
