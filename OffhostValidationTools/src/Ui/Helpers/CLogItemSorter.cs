/*
 * Orders list view rows by the OrdinalId of the task log record in each row's Tag, so rows appear
 * in log order. The constructor arguments are not stored, so the order is ascending whichever
 * column or direction is requested.
 */
using System.Collections;
using System.Windows.Forms;
using Cyleno.Backup.Interaction.Management;

namespace OffhostValidationTools.Ui.Helpers
{
    internal class CLogItemSorter : IComparer
    {
        public CLogItemSorter(int column, bool ascending)
        {
        }

        /// <summary>
        /// Rows with no Tag sort before tagged rows. Tagged rows compare by OrdinalId, so 3 against
        /// 7 gives -1. Explicit comparisons are used because the difference of two ulongs cannot be
        /// returned as a signed int.
        /// </summary>
        public int Compare(object x, object y)
        {
            if(((ListViewItem)y).Tag == null)
            {
                return ((ListViewItem)x).Tag == null ? 0 : 1;
            }
            if(((ListViewItem)x).Tag == null)
            {
                return -1;
            }
            ulong first = ((CTaskLogRecord)((ListViewItem)x).Tag).OrdinalId;
            ulong second = ((CTaskLogRecord)((ListViewItem)y).Tag).OrdinalId;
            if(first > second)
            {
                return 1;
            }
            if(first < second)
            {
                return -1;
            }
            return 0;
        }
    }
}
