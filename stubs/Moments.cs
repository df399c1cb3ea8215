// Stand-in for the Moments GIF recorder plug-in. There is no renderer, so a captured frame holds its
// number and size, not pixels, and the saved file holds one line a frame (number, width, height).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Moments
{
    public enum RecorderState { Recording, Paused, PreProcessing }

    public class Recorder : MonoBehaviour
    {
        public static readonly string SaveFolder = Path.Combine(AppContext.BaseDirectory, "Gifs");

        public RecorderState State { get; private set; } = RecorderState.Paused;
        public ThreadPriority WorkerPriority; // kept: there is no worker thread here
        public Action OnPreProcessingDone;
        public Action<int, float> OnFileSaveProgress;
        public Action<int, string> OnFileSaved;

        int width = 450, height = 300, fps = 20, maxFrames = 80, frameNumber, saveId, written;
        float dueFrames;
        List<(int number, int width, int height)> frames = new(), saving;
        string savePath;

        public int FrameCount => frames.Count;

        /// <summary>
        /// In this stub autoAspect, repeat and quality are ignored, and only width, height, fps and
        /// the buffer length take effect; in Moments, autoAspect derives the height from the
        /// camera's aspect, and repeat and quality go to the GIF encoder.
        /// </summary>
        public void Setup(bool autoAspect, int width, int height, int fps, float bufferSize, int repeat, int quality)
        {
            this.width = width;
            this.height = height;
            this.fps = fps;
            maxFrames = (int)(fps * bufferSize);
        }

        public void Record() => State = RecorderState.Recording;
        public void Pause() => State = RecorderState.Paused;
        public void FlushMemory() => frames.Clear();
        public void Save() => Save(DateTime.Now.ToString("yyyyMMddHHmmssffff"));

        public void Save(string filename)
        {
            State = RecorderState.PreProcessing;
            saving = new List<(int, int, int)>(frames);
            savePath = Path.Combine(SaveFolder, filename + ".gif");
            written = 0;
            saveId++;
        }

        public void AbortSave()
        {
            saving = null;
            if (State == RecorderState.PreProcessing) State = RecorderState.Paused;
        }

        void Update()
        {
            if (State == RecorderState.Recording)
            {
                // A frame each 1/fps of frame time, the oldest dropped past the buffer.
                for (dueFrames += Time.deltaTime * fps; dueFrames >= 1; dueFrames--)
                {
                    frames.Add((++frameNumber, width, height));
                    if (frames.Count > maxFrames) frames.RemoveAt(0);
                }
            }
            else if (State == RecorderState.PreProcessing)
            {
                State = RecorderState.Paused;
                Directory.CreateDirectory(SaveFolder);
                File.WriteAllText(savePath, "");
                OnPreProcessingDone?.Invoke();
            }
            else if (saving != null)
            {
                if (written < saving.Count)
                {
                    var f = saving[written++];
                    File.AppendAllText(savePath, $"{f.number} {f.width} {f.height}\n");
                    OnFileSaveProgress?.Invoke(saveId, (float)written / saving.Count);
                }
                if (written == saving.Count)
                {
                    saving = null;
                    OnFileSaved?.Invoke(saveId, savePath);
                }
            }
        }
    }
}
