/*
 * Manages the files in the application's isolated storage. GetFileList records every file name and
 * the file count. Sort orders that recorded list by last access time, oldest first, and the two
 * Clear overloads delete files by name. The parameterless Clear and Sort work only on the list
 * captured by the latest GetFileList, so that method must run first.
 */
using System;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.AdLog;
using System.IO.IsolatedStorage;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{   
    //处理过期文件部分
    class AdCacheMechanismProcess
    {
        int fileCount;
        /// <summary>
        /// Set only by GetFileList; it stays null until then.
        /// </summary>
        string[] fileNameList;

       
       public AdCacheMechanismProcess()
        {
            fileCount =0;
            fileNameList = null;
        }

        public int FileCount
        {
            set { fileCount = value; }
            get { return fileCount; }
        }

        //是否清空缓存
        public void Clear()
        {
            
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The FileExists check skips names already deleted elsewhere, so the recorded list
                // can be cleared even if it is stale.
                foreach (string fileName in fileNameList)
                {
                    if (isoStore.FileExists(fileName))
                        isoStore.DeleteFile(fileName);
                }
                //清空缓存后fileCount设为0
                fileCount = 0;
            }


        }

        public void Clear(String[] fileNameList)
        {//fileNameList缓存文件数组
            
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string fileName in fileNameList)
                {
                    if (isoStore.FileExists(fileName))
                        isoStore.DeleteFile(fileName);
                }
                // Subtracts the number of names passed, whether or not each file existed; the
                // recorded list still holds these names afterwards.
                fileCount -= fileNameList.Length;
            }
        }

        //获取文件列表
        public String[] GetFileList()
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            string[] files = isoStore.GetFileNames();
            fileCount = 0;
            // Counts by enumerating a second GetFileNames call, so fileCount equals files.Length
            // unless storage changes between the two calls.
            foreach (string file in isoStore.GetFileNames())
            {
                fileCount++;
            }
            isoStore.Dispose();
            fileNameList = files;
            return files;
        }


        //排序
        //冒泡法
        public void Sort()
        {
            int lefti = 0;
            int righti = 0;
            string temp;
            DateTimeOffset left, right;
            bool swaped = false;
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            // Bubble sort by ascending last access time, read from storage for each comparison, so
            // index 0 ends up least recently used. For example, times 3, 1, 2 become 1, 2, 3 after
            // the first pass.
            for (lefti = 0; lefti < fileNameList.Length; lefti++)
            {
                for (righti = 0; righti < fileNameList.Length - lefti-1; righti++)
                {
                    left = isoStore.GetLastAccessTime(fileNameList[righti]);
                    right = isoStore.GetLastAccessTime(fileNameList[righti + 1]);

                    if (left > right)
                    {
                        temp = fileNameList[righti];
                        fileNameList[righti] = fileNameList[righti + 1];
                        fileNameList[righti + 1] = temp;
                        swaped = true;
                    }
                }
                if (!swaped)
                    break;
            }
            isoStore.Dispose();
        }

   }
}
