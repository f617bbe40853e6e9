using System;
using System.Collections.Generic;
using System.Linq;
namespace RalnoVan.Classification
{
   /// <summary>
   /// A list of Transmitter objects, that does not allow duplicates
   /// </summary>
   public sealed class TransmitterCollection : List<Transmitter>
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public TransmitterCollection() : base() { }
      /// <summary>
      /// Checks to see if a Transmitter with the same frequency and name
      /// exists in the list.
      /// <para>If a duplicate Transmitter is found, it updates the
      /// old Transmitter's information, and doesn't add the new Transmitter</para>
      /// <para>If no duplicate is found, it adds the new one to the list</para>
      /// </summary>
      /// <param name="transmitter">The Transmitter to double check</param>
      /// <returns>Whether the given Transmitter is new and unique, in which case,
      /// it was added to the list</returns>
      public bool AddUnique(Transmitter transmitter)
      {
         // The match key is the classifier's name plus the exact frequency. The Transmitter's own
         // MyName is not part of the key, so a match may carry a new name.
         bool isNew = true;
         for (int i = 0; i < this.Count; i++)
         {
            if (transmitter.MyClassifier.MyName.Equals(this[i].MyClassifier.MyName)
                && transmitter.MyFrequency == this[i].MyFrequency)
            {
               // On a match only amplitude, score, name and the update time change. The listed
               // instance stays in place, so outside references to it remain valid.
               this[i].MyAmplitude = transmitter.MyAmplitude;
               this[i].MyScore = transmitter.MyScore;
               // The update time is stamped here with the local clock and not copied from the
               // incoming transmitter.
               this[i].MyLastUpdateTime = DateTime.Now;
               this[i].MyName = transmitter.MyName;
               isNew = false;
               break;
            }
         }
         if (isNew)
         {
            // At most one entry is kept per classifier-name and frequency pair, as long as items
            // arrive through AddUnique only. A plain Add bypasses the check.
            this.Add(transmitter);
         }
         return isNew;
      }

      /// <summary>
      /// Remove a transmitter from the list
      /// </summary>
      /// <param name="classifier">The type of transmitter to remove</param>
      /// <param name="freq">The frequency</param>
      /// <returns>True if found and removed</returns>
      public bool Remove(Classifier classifier, float freq)
      {
         bool result = false;

         // Find uses the same key as AddUnique, so this removes the first, and at most one,
         // matching entry.
         Transmitter toRemove = this.Find(classifier, freq);

         if (null != toRemove)
         {
            // This resolves to List.Remove(Transmitter), which matches by Equals and not by key.
            this.Remove(toRemove);
            result = true;
         }

         return result;
      }

      /// <summary>
      /// Searches the transmitters in the list, looking to match the given type and frequency
      /// </summary>
      /// <param name="classifier">Match this type</param>
      /// <param name="freq">Match this frequency</param>
      /// <returns>The Transmitter that matches on type and frequency. Returns null if no match found.</returns>
      public Transmitter Find(Classifier classifier, float freq)
      {
         foreach(Transmitter trans in this)
         {
            // Frequencies are compared with exact float equality, so 2412.0f and 2412.0001f count
            // as different transmitters.
            if (trans.MyClassifier.MyName.Equals(classifier.MyName)
                && trans.MyFrequency == freq)
            {
               return trans;
            }
         }
         return null;
      }
   }
}
