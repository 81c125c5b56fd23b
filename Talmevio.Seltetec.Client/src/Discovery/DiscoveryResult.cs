/*
 * Records one discovery call: an overall success flag plus a history entry for each probed URI in
 * probe order, holding its ProbeResult and detail text. DiscoveryAgent leaves the detail empty
 * except on halted probes.
 */
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Client.Discovery
{
    public class DiscoveryResult
    {
        public Boolean Success { get; set; }
        /// <summary>
        /// Created in the constructor, so AddHistory can append without a null check unless
        /// assembly-internal code replaces the list.
        /// </summary>
        public List<ProbeHistoryEntry> ProbeHistory { get; internal set; }
        

        public void AddHistory(Uri uri, ProbeResult probeResult, string probeDetail)
        {
            ProbeHistory.Add(new ProbeHistoryEntry() { Uri = uri, ProbeResult = probeResult, Detail = probeDetail});
        }
               

        public class ProbeHistoryEntry
        {
            public Uri Uri { get; set; }            
            public ProbeResult ProbeResult { get; set; }            
            public String Detail { get; set; }
        }

        public enum ProbeResult
        {
            NotFound,
            Authentic,
            NotAuthentic,
            NotValid,
            ValidAndAuthentic,
            Halted
        }        
      
        public DiscoveryResult()
        {
            ProbeHistory = new List<ProbeHistoryEntry>();
        }
    }
}
