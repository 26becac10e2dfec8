/*
 * Link row pairing a GPardakhtId with a RequestPardakhtDetailId, both Guids.
 */
using System;

namespace JalnovoAccModel
{
    public class PardakhtToRequestModel
    {
        public Guid GPardakhtToRequestId { get; set; }
        public Guid GPardakhtId { get; set; }
        public Guid RequestPardakhtDetailId { get; set; }
    }
}
