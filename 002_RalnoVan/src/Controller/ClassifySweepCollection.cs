using System.Linq;

namespace RalnoVan.Controller
{
   using System;
   using System.Collections.Generic;

   using RalnoVan.Model;
   using RalnoVan.Model.WiFi;

   /// <summary>
   /// Encapsulates a rolling (first in - first out) collection of sweeps.
   ///
   /// MaxSweeps determines how the record length.
   /// </summary>
   public sealed class ClassifySweepCollection : List<SweepData>
   {
      /// <summary>
      /// The number of entities during the length of a sweep
      /// </summary>
      private readonly int _arrayWidth;
      /// <summary>
      /// The height of the map (number of possible entity values)
      /// </summary>
      private readonly int _arrayHeight;
      /// <summary>
      /// The number of sweeps to record when forming the map
      /// </summary>
      private int myMaxSweeps;
      /// <summary>
      /// The map of the number of times any given entity was recorded
      /// </summary>
      private int[,] myRawDensityMap;

      /// <summary>
      /// The normalized map, kept in synch with the map of events
      /// </summary>
      private float[,] myNormalizedDensityMap;

      /// <summary>
      /// The RSSI minimum value ever recorded
      /// </summary>
      private int myMinRssiEver;

      /// <summary>
      /// The RSSI maximum value ever recorded
      /// </summary>
      private int myMaxRssiEver;

      /// <summary>
      /// Creates a new list
      /// </summary>
      /// <param name="readingsPerSweep">The number of entities in a single sweep for this list.</param>
      /// <param name="rssiMax">The number of rows in the sweep map</param>
      public ClassifySweepCollection(int readingsPerSweep, int rssiMax)
      {
         // The first map index is the reading's position in a sweep and the second is its value.
         // Each reading must satisfy 0 <= value < rssiMax.
         _arrayWidth = readingsPerSweep;
         _arrayHeight = rssiMax;
         MyRawDensityMap = new int[_arrayWidth, _arrayHeight];
         MyNormalizedDensityMap = new float[_arrayWidth, _arrayHeight];
         // Min starts at the top and max at zero, so the first reading in range narrows both
         // bounds.
         MinRssiEver = rssiMax;
         MaxRssiEver = 0;
      }

      /// <summary>
      /// Property to get/set MaxSweeps.
      /// </summary>
      public int MyMaxSweeps
      {
         get
         {
            return this.myMaxSweeps;
         }
         set
         {
            this.myMaxSweeps = value;
         }
      }

      /// <summary>
      /// Gets MyRawDensityMap.
      /// </summary>
      private int[,] MyRawDensityMap
      {
         get
         {
            return this.myRawDensityMap;
         }

         set
         {
            this.myRawDensityMap = value;
         }
      }

      /// <summary>
      /// Gets MyNormalizedDensityMap.
      /// </summary>
      public float[,] MyNormalizedDensityMap
      {
         get
         {
            return this.myNormalizedDensityMap;
         }

         set
         {
            this.myNormalizedDensityMap = value;
         }
      }

      /// <summary>
      /// Gets or sets MinRssiEver.
      /// </summary>
      public int MinRssiEver
      {
         get
         {
            return this.myMinRssiEver;
         }

         set
         {
            this.myMinRssiEver = value;
         }
      }

      /// <summary>
      /// Gets or sets MaxRssiEver.
      /// </summary>
      public int MaxRssiEver
      {
         get
         {
            return this.myMaxRssiEver;
         }

         set
         {
            this.myMaxRssiEver = value;
         }
      }

      /// <summary>
      /// Overrides List.Clear to clear all lists, recreate the map
      /// </summary>
      public void Clear()
      {
         // Both maps are rebuilt empty. MinRssiEver and MaxRssiEver are left at their current
         // values, so normalizing still walks the old range.
         base.Clear();
         this.MyRawDensityMap = new int[_arrayWidth, _arrayHeight];
         this.MyNormalizedDensityMap = new float[_arrayWidth, _arrayHeight];
      }

      /// <summary>
      /// Adds sweeps to the sets
      /// </summary>
      /// <param name="sweeps">The sweeps to add</param>
      public void AddSweeps(IEnumerable<SweepData> sweeps)
      {
         // try to add the latest additions to the list
         try
         {
            foreach (var sweep in sweeps)
            {
               // The sweep is listed before its readings are counted. If a reading is out of
               // range, the sweep stays listed with only part of it counted, and the method
               // returns early without trimming or normalizing.
               base.Add(sweep);
               for (var i = 0; i < sweep.Count; i++)
               {
                  // retrieve the actual value
                  int value;

                  // Note that the sweep map indexes are OPPOSITE of the rendering to the screen.
                  // In other words, [0,0] is the bottom right corner of the density map
                  // Establish map based on frequency = first index, and rssi = second index.
                  try
                  {
                     value = sweep[i];
                     // Each reading adds one hit at the cell for its position and value. For
                     // example, a reading of 40 at position 5 increments [5, 40].
                     this.MyRawDensityMap[i, value]++;
                  }
                  catch (IndexOutOfRangeException)
                  {
                     // For some reason we were getting exceptions on long runs and switching devicves, this should
                     // keep things from locking up...
                     return;
                  }

                  // Update minimum RSSI, if new value is detected
                  if (value < MinRssiEver)
                  {
                     this.MinRssiEver = value;
                  }

                  // update max RSSI, if new value detected
                  if (value > MaxRssiEver)
                  {
                     this.MaxRssiEver = value;
                  }
               }
            }
         }
         catch
         {
         }

         // remove one the oldest sweeps if we overflowed max
         // do this OUTSIDE the previous loop--we don't want to remove any value
         // we just added, so doing it NOW is proper.
         {
            try
            {
               // Trimming runs only after every new sweep has been counted, so each removed sweep
               // is one that was counted earlier. With MyMaxSweeps at 0, every sweep is dropped.
               while (Count > MyMaxSweeps)
               {
                  var sweepToRemove = this[0];
                  if (null == sweepToRemove)
                  {
                     break;
                  }

                  for (var i = 0; i < sweepToRemove.Count; i++)
                  {
                     // plot each reading in the sweep
                     int value;

                     // Note that the sweep map indexes are OPPOSITE of the rendering to the screen.
                     // In other words, [0,0] is the bottom right corner of the density map
                     // Establish map based on frequency = first index, and rssi = second index.
                     try
                     {
                        value = sweepToRemove[i];
                        // Removing a sweep subtracts its hits again. The floor at 0 keeps counts
                        // from going negative when the sweep had only been partly counted.
                        var postDecrementDeductionDetection = --this.MyRawDensityMap[i, value];
                        if (postDecrementDeductionDetection < 0)
                        {
                           this.MyRawDensityMap[i, value] = 0;
                        }
                     }
                     catch (IndexOutOfRangeException)
                     {
                        // For some reason we were getting exceptions on long runs and switching devicves, this should
                        // keep things from locking up... The sweep was counted only up to this
                        // reading, so deducting stops here and the sweep is still removed.
                        break;
                     }
                  }

                  if (this.Count > 0)
                  {
                     this.RemoveAt(0);
                  }
               }
            }
            catch (ArgumentOutOfRangeException)
            {
               // For some reason we were getting exceptions on long runs and switching devicves, this should
               // keep things from locking up...
               return;
            }
         }

         // Normalization is skipped whenever one of the early returns above is taken.
         NormalizeDensityModel();
      }

      /// <summary>
      /// Iterates through the model, and converts the event frequency
      /// count to a floating point fraction of the number of sweeps
      /// performed.
      /// </summary>
      private void NormalizeDensityModel()
      {
         // loop through heights, then widths.
         for (var rssi = MinRssiEver; rssi <= MaxRssiEver; rssi++)
         {
            for (var freq = 0; freq < MyNormalizedDensityMap.GetLength(0); freq++)
            {
               // in the event the sweep is incomplete, we could get a reading error
               // out of range.  Just return, the next sweep will set things
               // correctly.
               try
               {
                  // only calculat normal if this entry is greater than zero
                  if (MyRawDensityMap[freq, rssi] > 0)
                  {
                     // A cell's value is the share of the window's sweeps that hit it. For
                     // example, 15 hits with MyMaxSweeps at 60 gives 0.25. The divisor is the
                     // maximum window size, not Count, so a partly filled window yields smaller
                     // fractions.
                     MyNormalizedDensityMap[freq, rssi] = (float)MyRawDensityMap[freq, rssi] / (float)MyMaxSweeps;
                  }
                  else
                  {
                     MyNormalizedDensityMap[freq, rssi] = 0f;
                  }
               }
               catch (IndexOutOfRangeException)
               {
                  // For some reason we were getting exceptions on long runs and switching devicves, this should
                  // keep things from locking up...
                  return;
               }
            }
         }
      }
   }
}
