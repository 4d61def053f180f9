using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuaroLix.Util
{
    internal class UsbDriveListProvider
    {
        public static IEnumerable<DriveInfo> GetAllRemovableDrives()
        {

            IEnumerable<DriveInfo> removableDrives = DriveInfo.GetDrives().AsEnumerable<DriveInfo>();
            // The query is lazy, so drive state is read on enumeration. IsReady leaves out card
            // readers with no media.
            removableDrives = removableDrives.Where(drive => (drive.DriveType == DriveType.Removable && drive.IsReady)); //Just get all removeable devices and they are ready to access

            return removableDrives;
        }
    }
}
