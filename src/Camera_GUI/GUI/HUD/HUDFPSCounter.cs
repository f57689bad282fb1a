/*
 * Measures frame rate from per-update elapsed times and shows an FPS label and a slowdown warning
 * when the game runs slowly. Each UpdateElement call feeds the elapsed time into a 30-slot
 * FramesBuffer. Every 30 calls, its trimmed mean frame length is inverted into one FPS sample and
 * pushed into an FPSBuffer window. Once that window is full, its trimmed average is graded by
 * DetermineQuality, and the labels are shown, hidden or recoloured when the grade changes.
 * InitializeElement must run before the first UpdateElement, because both buffers are created
 * there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
	public class HUDFPSCounter : HUDElement
	{
		[SerializeField]
		private int lowFrameRate = 20, highFrameRate = 40;

		[SerializeField]
		private int bufferSize = 10;

		[SerializeField]
		private string warningMessage = "Game is running too slow." + System.Environment.NewLine +
					" Please try to lower graphics settings or resolution";

		private float lastMeasurement;
		private FPSBuffer buffer;
		private FramesBuffer framesBuffer;

		[SerializeField]
		private UILabel fpsLabel;
		[SerializeField]
		private UILabel warningLabel;

		private float accTime;

		/// <summary>
		/// Starts at Good, the enum's default, so if the first full window is already good the
		/// labels are left untouched.
		/// </summary>
		private Quality prevQuality;

		private int count;

		private enum Quality
		{
			Good, Average, Bad
		}

		public float FPSAverage
		{
			// Until bufferSize samples exist, highFrameRate is reported, so an unsettled value is
			// never shown.
			get
			{
				//don't start displaying before everything is stabilized
				if (!buffer.IsFull)
					return highFrameRate;

				return buffer.Average;
			}
		}

		public float ImmediateFPSAverage
		{
			get
			{
				// Average is a mean frame length in seconds, so its inverse is frames per second;
				// e.g. a mean of 0.025 s gives 40.
				return 1.0f / framesBuffer.Average;
			}
		}

		private UILabel FPSLabel
		{
			get {  return fpsLabel; }
		}

		private UILabel WarningLabel
		{
			get { return warningLabel; }
		}

		/// <summary>
		/// Initializes the measurement buffers.
		/// </summary>
		public override void InitializeElement()
		{
			base.InitializeElement();

			buffer = new FPSBuffer(bufferSize);

			// Each sample covers 30 frames with 10 outliers (5 per end). Every slot starts at
			// 1/highFrameRate, so early samples read exactly highFrameRate.
			framesBuffer = new FramesBuffer(30, 10, 1.0f/highFrameRate);
		}

		/// <summary>
		/// Updates the HUD Element's State
		/// </summary>
		public override void UpdateElement(float timeElapsed, float globalHUDAlpha)
		{
			accTime += timeElapsed;
			
			framesBuffer.Add(timeElapsed);

			//every n frames the fps is recorded
			count++;
			// With 30 frames per sample and bufferSize 10, the first quality decision comes after
			// 300 updates.
			if (count == framesBuffer.Size)
			{
				count = 0;

				float fps = ImmediateFPSAverage;
				buffer.AddValue(fps);
				lastMeasurement = accTime;

				if (buffer.IsFull)
				{
					var avgFPS = buffer.Average;
					
					Quality current = DetermineQuality(avgFPS);

					// When the grade is unchanged and not Good, the label shows the latest single
					// sample rather than the window average, and keeps the colour from the last
					// ShowFPS.
					if (current != prevQuality)
					{
						prevQuality = current;
						switch (current)
						{
							case Quality.Good:
								HideFPS();
								HideWarning();
								break;
							case Quality.Average:
								ShowFPS((int)avgFPS);
								HideWarning();
								break;
							case Quality.Bad:
								ShowFPS((int)avgFPS);
								ShowWarning(warningMessage);
								break;
						}
					}
					else if(current != Quality.Good)
					{
						//refresh value but don't hide
						FPSLabel.text = ((int)fps).ToString();
					}
				}
			}
		}

		private void ShowFPS(int value)
		{
			FPSLabel.text = value.ToString();
			
			//we want to preserve the existing alpha
			var oldColor = FPSLabel.color;

			// Colour follows the grade of the shown integer value, and only RGB is replaced, so
			// the label's existing alpha survives.
			var quality = DetermineQuality(value);
			var c = FPSLabel.color;
			switch (quality)
			{
				case Quality.Good:
					c = Color.white;
					break;
				case Quality.Average:
					c = Color.yellow;
					break;
				case Quality.Bad:
					c = Color.red;
					break;
			}
			FPSLabel.color = new Color(c.r, c.g, c.b, oldColor.a);
			FPSLabel.enabled = true;
		}

		private void HideFPS()
		{
			FPSLabel.enabled = false;
		}

		private void ShowWarning(string text)
		{
			WarningLabel.text = text;
			WarningLabel.enabled = true;
		}

		private void HideWarning()
		{
			WarningLabel.enabled = false;
		}

		private class FramesBuffer
		{
			private float[] frameLengths;
			/// <summary>
			/// Indices into frameLengths, ordered by descending length: the front holds the longest
			/// frames and the back the shortest.
			/// </summary>
			private List<int> sortedFrames;

			private int currentFrame;

			private int outliers;

			private float totalSum;

			public FramesBuffer(int size, int outliers, float defaultValue)
			{
				this.frameLengths = new float[size];
				for (int i = 0; i < frameLengths.Length; ++i)
				{
					frameLengths[i] = defaultValue;
				}

				// Halved so the count applies to each end: 10 becomes 5 longest plus 5 shortest
				// dropped.
				this.outliers = (outliers/2);

				this.sortedFrames = new List<int>(size);
				for (int i = 0; i < frameLengths.Length; ++i)
				{
					sortedFrames.Add(i);
				}

				this.currentFrame = 0;
				
				this.totalSum = defaultValue * size;
			}

			public int Size { get { return frameLengths.Length; } }

			private float Sum 
			{
				get 
				{
					var sum = totalSum;
					
					// Removes the longest entries (front) and the shortest (back) from the running
					// total, which Add keeps current instead of re-summing.
					for (int i = 0; i < outliers; ++i)
					{
						sum -= frameLengths[sortedFrames[i]];

						sum -= frameLengths[sortedFrames[sortedFrames.Count - 1 - i]];
					}
					
					return sum;
				}
			}

			public float Average
			{ 
				get 
				{
					// With 30 slots and 5 removed per end, this is the mean of the middle 20.
					return this.Sum / (frameLengths.Length - 2 * outliers);
				}
			}

			public void Add(float frameLength)
			{
				//updating the data structure
				totalSum -= frameLengths[currentFrame];
				// The slot's index is removed before its value changes, so the remaining list
				// stays sorted.
				sortedFrames.Remove(currentFrame);
				frameLengths[currentFrame] = frameLength;
				totalSum += frameLength;

				//update the examined frames
				if (frameLength <= frameLengths[sortedFrames[sortedFrames.Count - 1]])
				{
					//if the new value is smaller or equal to the last smallest one
					//we can cheaply insert it to the end fo the list
					sortedFrames.Add(currentFrame);
				}
				else
				{
					//brute for finding where to insert (somehow logN determination possible)
					for (int i = 0; i < sortedFrames.Count; ++i)
					{
						// This branch runs only when the new length exceeds the current last
						// entry, so the scan always finds a smaller value. Ties land after
						// existing equal values because the test is strict.
						var value = frameLengths[sortedFrames[i]];
						if (value < frameLength)
						{
							sortedFrames.Insert(i, currentFrame);
							break;
						}
					}
				}

				currentFrame++;

				// sortedFrames.Count equals Size again here, so the write position wraps and
				// overwrites the oldest slot next.
				if (currentFrame >= sortedFrames.Count)
					currentFrame = 0;
			}
		}

		private class FPSBuffer
		{
			private List<float> buffer;
			private int size;

			public FPSBuffer(int bufferSize)
			{
				this.size = bufferSize;
				buffer = new List<float>(size);
			}

			public bool IsFull { get { return buffer.Count == size; } }

			public void AddValue(float value)
			{
				// Sliding window: the oldest sample is dropped once bufferSize samples are held.
				while (buffer.Count >= size)
				{
					buffer.RemoveAt(0);
				}
				buffer.Add(value);
			}

			public float LastValue
			{
				get
				{
					if (buffer.Count == 0)
						return 0;
					return buffer[buffer.Count - 1];
				}
			}

			public float Average
			{
				get
				{
					var fpss = CleanedFPS;
					var sum = 0.0f;
					for (int i = 0; i < fpss.Length; ++i)
					{
						sum += fpss[i];
					}
					return sum / fpss.Length;
				}
			}

			/// <summary>
			/// Gets the frame rate of the shortest frame
			/// </summary>
			/// <returns>Highest recorded frame rate</returns>
			public float ShortestFrame
			{
				get
				{
					return buffer[HighestValueIdx];
				}
			}
			/// <summary>
			/// Gets the frame rate of the longest frame
			/// </summary>
			/// <returns>Lowest recorded frame rate</returns>
			public float LongestFrame
			{
				get
				{
					return buffer[LowestValueIdx];
				}
			}

			private float[] CleanedFPS
			{
				get
				{
					if (buffer.Count <= 2)
						return buffer.ToArray();
					
					//remove smalest and longest fps
					var idx = HighestValueIdx;
					var idx2 = LowestValueIdx;
					// Equal indices arise only when every value ties, since both scans then return
					// 0. A neighbour is picked so exactly two samples are still dropped; e.g. ten
					// equal values are averaged over eight.
					if (idx2 == idx)
					{
						//this happens if all values are the same
						if (idx > 0)
						{
							idx2 = idx - 1;
						}
						else
						{
							idx2 = 1;
						}
					}
					float[] copy = new float[buffer.Count - 2];
					int j = 0;
					for (int i = 0; i < buffer.Count; ++i)
					{
						if (i != idx && i != idx2)
						{
							copy[j] = buffer[i];
							++j;
						}
					}
					
					return copy;
				}
			}

			/// <summary>
			/// Strict comparison keeps the earliest index among equal maxima; the same holds for
			/// minima below.
			/// </summary>
			private int HighestValueIdx
			{
				get
				{
					float value = buffer[0];
					int idx = 0;
					for (int i = 1; i < buffer.Count; ++i)
					{
						if (buffer[i] > value)
						{
							value = buffer[i];
							idx = i;
						}
					}
					return idx;
				}
			}

			private int LowestValueIdx
			{
				get
				{
					float value = buffer[0];
					int idx = 0;
					for (int i = 1; i < buffer.Count; ++i)
					{
						if (buffer[i] < value)
						{
							value = buffer[i];
							idx = i;
						}
					}
					return idx;
				}
			}
		}

		/// <summary>
		/// Rates strictly above highFrameRate are Good and strictly below lowFrameRate are Bad.
		/// Exactly 20 or 40 counts as Average.
		/// </summary>
		private Quality DetermineQuality(float frameRate)
		{
			if (frameRate > highFrameRate)
				return Quality.Good;

			if (frameRate < lowFrameRate)
				return Quality.Bad;

			return Quality.Average;
		}
	}
}
