/*
 * Non-generic comparer that orders FileInfo objects by creation time, oldest first; any other
 * argument fails with a null reference.
 */
using System.Collections;
using System.IO;

namespace vCloud.Windows.Helpers
{
    public class FileComparer : IComparer
    {
        int IComparer.Compare(object o1, object o2)
        {
            FileInfo firstFile = o1 as FileInfo;
            FileInfo secondFile = o2 as FileInfo;
            return firstFile.CreationTime.CompareTo(secondFile.CreationTime);
        }
    }
}
