/*
 * Adds an optional booking-date period to a query of one mandatory client.
 */
using System;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die Abfrage mit einem Zeitraum des Buchungsdatums; ohne Beginn und Ende unbegrenzt. </summary>
    public class QueryByDateFieldParameter : QueryByDateParameter
    {
        /// <summary>
        /// Begin and End stay null here, which leaves the period unbounded.
        /// </summary>
        public QueryByDateFieldParameter(IMandatoryClient mandatoryClient)
            : base(mandatoryClient)
        {
        }

        /// <summary>
        /// Both bounds are set here, and circle selection treats them as inclusive.
        /// </summary>
        public QueryByDateFieldParameter(IMandatoryClient mandatoryClient, Assessment assessment, TransactionDataEnum transactionData, DateTime begin, DateTime end)
            : base(mandatoryClient)
        {
            Assessment = assessment;
            TransactionData = transactionData;
            Begin = begin;
            End = end;
        }

        public DateTime? Begin { get; }

        public DateTime? End { get; }
    }
}
