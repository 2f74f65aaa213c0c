/*
 * One entry of a bulk placement request read by FacilityLandAllAction, giving the target facility,
 * its static id, its rotation and its new cell.
 */
namespace Melvator.Struct
{
    public class FacilityLandInfo
    {
        public FacilityLandInfo()
        {
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public bool Rotate { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }
        public int PrevCol { get; set; }
        public int PrevRow { get; set; }
    }
}
