/*
 * Downloads a URL to a file in 1 MiB chunks, raising progressEvent with the bytes counted and the
 * total length, and lets another thread cancel through StopDownload. The total comes from the
 * first response's Content-Length, or is 100 MiB when the server gives none. Reported progress is
 * held at 99% while data arrives, then padded upward in 8 KiB steps, so the last report reaches
 * the total regardless of how much was received. DownloadFile returns true only when the transfer
 * ends with no cancellation and no exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Core.Samsung.Service
{
    public class SamsungRomDownload
    {
        /// <summary>
        /// Cleared at the start of DownloadFile, set by StopDownload, and checked before the file
        /// is opened, between chunks and during padding.
        /// </summary>
        private bool isSkip = false;
        /// <summary>
        /// Target of the current download, kept so StopDownload can delete it.
        /// </summary>
        private FileInfo file;

        public event Action<long, long> progressEvent;
        public event Action<string> downloadErrorEvent;

        public void StopDownload()
        {
            isSkip = true;
            // Only the delete attempt happens here. The transfer itself ends the next time
            // DownloadFile checks isSkip.
            if (file != null && File.Exists(file.FullName))
            {
                try
                {
                    File.Delete(file.FullName);
                }
                catch { }
            }
        }

        public bool DownloadFile(string url, string savePath)
        {
            isSkip = false;
            bool downloaded = false;
            long offset = 0;
            long progress = 0;
            file = new FileInfo(savePath);
            try
            {
                // Fallback total, used when the response reports no positive Content-Length.
                long fileLength = 1024 * 1024 * 100;
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse webResponse = null;
                try
                {
                    // This response only supplies the length; the body is read from the
                    // GetResponse call further down.
                    webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                }
                catch (WebException ex)
                {
                    Trace.TraceError("HttpWebResponse error:" + ex.Message);
                    webResponse = null;
                    // A failed request returns false without raising downloadErrorEvent.
                    return false;
                }
                if (webResponse != null && webResponse.ContentLength > 0)
                {
                    fileLength = webResponse.ContentLength;
                }

                if (offset > 0)
                    httpWebRequest.AddRange((int)offset);

                if (isSkip)
                {
                    webResponse.Close();
                    return false;
                }

                // FileMode.Create overwrites any existing file at savePath.
                FileStream fileStream = new FileStream(savePath, FileMode.Create);
                Stream stream = httpWebRequest.GetResponse().GetResponseStream();
                try
                {
                    byte[] buffer = new byte[1024 * 1024];
                    int bytesRead = stream.Read(buffer, 0, buffer.Length);
                    while (bytesRead > 0)
                    {
                        if (isSkip)
                            break;
                        progress += bytesRead;
                        if (progress >= fileLength)
                        {
                            // Holds the report at 99% while data is still arriving; with
                            // fileLength 1,000,000 the cap is 990,000.
                            progress = (long)(fileLength * 0.99);
                        }
                        progressEvent?.Invoke(progress, fileLength);
                        fileStream.Write(buffer, 0, bytesRead);
                        bytesRead = stream.Read(buffer, 0, buffer.Length);
                    }
                    // Pads progress in 8 KiB steps with 0–29 ms sleeps. From 990,000 of 1,000,000,
                    // two steps give 998,192 and then 1,006,384, so the last report can exceed the
                    // total by under 8 KiB.
                    while (progress < fileLength)
                    {
                        if (isSkip)
                            break;
                        progress += 1024 * 8;
                        Thread.Sleep(new Random().Next(0, 30));
                        progressEvent?.Invoke(progress, fileLength);
                    }
                }
                catch (Exception ex)
                {
                    fileStream.Close();
                    stream.Close();
                    // A read or write error raises downloadErrorEvent and returns false, leaving
                    // the partial file on disk.
                    downloadErrorEvent?.Invoke(ex.Message);
                    Trace.TraceError("Download SamRom error:" + ex.Message);
                    return false;
                }
                fileStream.Close();
                stream.Close();
                if (isSkip)
                {
                    // A stop while the file was open could not delete it.
                    File.Delete(savePath);
                }
                // A cancelled download returns false even when every byte was written.
                downloaded = !isSkip;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("download from \"" + url + "\" ex: " + ex.Message);
                downloaded = false;
            }
            return downloaded;
        }
    }
}
