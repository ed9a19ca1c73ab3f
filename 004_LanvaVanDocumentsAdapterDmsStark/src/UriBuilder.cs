/*
 * Builds request URIs for a document-management web service: login, searching for documents marked
 * for transfer, paging search results, reading a document's indexes, downloading its PDF, setting
 * index values and lookup tables, and logout. Each public method starts from the base URI in a
 * UriSetup, appends a path and, for most requests, a JSON object written by hand after "/?".
 * Private helpers supply the quoting, the "name": pairs and the session suffix. SessionId is
 * shared state: the caller sets it after login, and every other URI reads it when built, so before
 * that they end in an empty sessionid.
 */
using LanvaVan.MelnoFen.Lib;
using System;
using System.Linq;
using System.Text;

namespace LanvaVan.Documents.AdapterDmsStarke
{
   public class UriBuilder
   {
      private const string _REQUEST_LOGIN_NOMETA = "/user/login:nometa";
      private const string _REQUEST_LOGIN = "/user/login";
      private const string _REQUEST_SEARCH = "/search";
      private const string _REQUEST_SEARCH_RESULT = "/searchresult";
      private const string _REQUEST_DOCUMENT = "/document";
      private const string _REQUEST_INFO = "/info";
      private const string _REQUEST_DOWNLOAD = "/file";
      private const string _REQUEST_SET = "/set";
      private const string _REQUEST_LOOKUP = "/lookup";
      private const string _REQUEST_LOGOUT = "/user/logout";

      /// <summary>
      /// Opens the query part that carries the hand-written JSON object.
      /// </summary>
      private const string _URI_PARAM_SEPARATOR = "/?";
      /// <summary>
      /// Used where the JSON-free URI has no query yet, so the session id starts the query with
      /// "?".
      /// </summary>
      private const string _COOKIE_SESSION_ID = "?sessionid=";
      /// <summary>
      /// Used after a JSON query, so the session id is added as a further parameter with "&amp;".
      /// </summary>
      private const string _PARAM_SESSION_ID = "&sessionid=";
      private const string _PARAM_PRODUCT_ID = "productid";
      private const string _PARAM_CLIENT_NAME = "clientname";
      private const string _PARAM_DOC_ID = "docid";
      private const string _PARAM_INDEXES = "indexes";
      private const string _PARAM_INDEX_VALUES = "indexvalues";
      private const string _PARAM_ID = "id";
      private const string _PARAM_OPERATOR = "operator";
      private const string _PARAM_OPERATOR_EQUAL = "=";
      private const string _PARAM_VALUE = "value";
      private const string _PARAM_VALUE_SEPARATOR = ":";
      private const string _PARAM_SEPARATOR = ",";
      private const string _PARAM_COUNT = "count";
      private const string _PARAM_STARTPOS = "startpos";

      private const string _PARAM_VALUE_INDEX_LANVAVAN_JOURNAL_NUMBER = "10014";
      private const string _PARAM_VALUE_INDEX_FINANCIAL_TRANSACTION_STATUS = "10019";
      private const string _PARAM_VALUE_INDEX_READY_TO_TRANSFER_TO_LANVAVAN = "10020";
      private const string _PARAM_VALUE_READY_TO_TRANSFER_TO_LANVAVAN = "bereit zur Übergabe";


      private readonly UriSetup _uriSetup;
      /// <summary>
      /// Read each time a URI is built, never captured earlier, so changing it affects only URIs
      /// built afterwards.
      /// </summary>
      public string SessionId { get; set; } = string.Empty;

      public UriBuilder(UriSetup setup)
      {
         Condition.ArgumentIsNotNull(setup, "setup");
         _uriSetup = setup;
      }

      /// <summary>
      /// Login and password become escaped path segments and null becomes empty; e.g. login "a b",
      /// password "x" gives BaseUri + "/user/login:nometa/a%20b/x". This is the one URI built
      /// without a session id.
      /// </summary>
      public string GetUriLoginNoMeta(string login, string password)
      {
         return _uriSetup.BaseUri + _REQUEST_LOGIN_NOMETA + "/" + Uri.EscapeDataString(login ?? string.Empty)
                + "/" + Uri.EscapeDataString(password ?? string.Empty);
      }

      /// <summary>
      /// The JSON and session id are appended unescaped; the search filter is fixed to index 10020
      /// equal to the ready-to-transfer caption.
      /// </summary>
      public string GetUriDocumentsReadyToTransferToLanvaVan()
      {
         //http://localhost:7001/search/?{"productid":"STARKE LanvaVan", "clientname":"lanvaVan1",
         //       "indexes":[{"id":10020,"operator":"=","value":"bereit zur Übergabe"}]}
         var sb = new StringBuilder(GetUriBeginIncludeParameterStartToken(_REQUEST_SEARCH), 27);
         sb.Append(GetParamPartProduktIdAndClientName());
         sb.Append(_PARAM_SEPARATOR);
         sb.Append(GetInDoubleQuotationMark(_PARAM_INDEXES));
         sb.Append(":[{");
         sb.Append(GetInDoubleQuotationMark(_PARAM_ID));
         sb.Append(_PARAM_VALUE_SEPARATOR);
         sb.Append(_PARAM_VALUE_INDEX_READY_TO_TRANSFER_TO_LANVAVAN);
         sb.Append(_PARAM_SEPARATOR);
         sb.Append(GetInDoubleQuotationMark(_PARAM_OPERATOR));
         sb.Append(_PARAM_VALUE_SEPARATOR);
         sb.Append(GetInDoubleQuotationMark(_PARAM_OPERATOR_EQUAL));
         sb.Append(_PARAM_SEPARATOR);
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE));
         sb.Append(_PARAM_VALUE_SEPARATOR);
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE_READY_TO_TRANSFER_TO_LANVAVAN));
         sb.Append("}]}");
         sb.Append(GetPartSessionIdAsUrlParam());
         return sb.ToString();
      }

      /// <summary>
      /// For documentId 42 and SessionId "S" this yields BaseUri +
      /// "/document/42/info:indexes?sessionid=S".
      /// </summary>
      public string GetUriDocumentInfoOnlyIndexes(int documentId)
      {
         var sb = new StringBuilder(_uriSetup.BaseUri, 5);
         sb.Append(_REQUEST_DOCUMENT);
         sb.Append("/" + documentId);
         sb.Append(_REQUEST_INFO);
         sb.Append(_PARAM_VALUE_SEPARATOR + _PARAM_INDEXES);
         sb.Append(GetPartSessionIdAsCookie());
         return sb.ToString();
      }

      /// <summary>
      /// For documentId 42 this yields BaseUri + "/document/42/file:pdf?sessionid=" plus the
      /// session id.
      /// </summary>
      public string GetUriDocumentDownload(int documentId)
      {
         var sb = new StringBuilder(_uriSetup.BaseUri, 5);
         sb.Append(_REQUEST_DOCUMENT);
         sb.Append("/" + documentId);
         sb.Append(_REQUEST_DOWNLOAD);
         sb.Append(_PARAM_VALUE_SEPARATOR + "pdf");
         sb.Append(GetPartSessionIdAsCookie());
         return sb.ToString();
      }

      /// <summary>
      /// Gives BaseUri + "/document/set/?{\"docid\":\"42\",\"indexvalues\":[\"10014\",
      /// \"J1\"],\"indexvalues\":[\"10019\", 3],\"indexvalues\":[\"10020\", 1]}&amp;sessionid=S"
      /// for docid 42, "J1", 3, 1. The "indexvalues" key repeats once per index; the journal number
      /// is quoted, the two int values are not.
      /// </summary>
      public string GetUriSetDocumentIndex10014_10019_10020To(int documentId,
                           string value10014, int value10019, int value10020)
      {
         StringBuilder sb = new StringBuilder(_uriSetup.BaseUri, 10);
         sb.Append(GetRequestDocumentSet());
         sb.Append(_URI_PARAM_SEPARATOR + "{");
         sb.Append(GetParameterPart(_PARAM_DOC_ID));
         sb.Append(GetInDoubleQuotationMark(documentId.ToString()));
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_INDEX_VALUES));
         sb.Append("[");
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE_INDEX_LANVAVAN_JOURNAL_NUMBER));
         sb.Append(", " + GetInDoubleQuotationMark(value10014) + "]");
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_INDEX_VALUES));
         sb.Append("[");
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE_INDEX_FINANCIAL_TRANSACTION_STATUS));
         sb.Append(", " + value10019 + "]");
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_INDEX_VALUES));
         sb.Append("[");
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE_INDEX_READY_TO_TRANSFER_TO_LANVAVAN));
         sb.Append(", " + value10020 + "]}");
         sb.Append(GetPartSessionIdAsUrlParam());
         return sb.ToString();
      }

      /// <summary>
      /// Same layout as the three-index variant, but only the 10014 and 10019 pairs are written and
      /// the object closes after the second.
      /// </summary>
      public string GetUriSetDocumentIndex10014_10019To(int documentId, string value10014, int value10019)
      {
         StringBuilder sb = new StringBuilder(_uriSetup.BaseUri, 10);
         sb.Append(GetRequestDocumentSet());
         sb.Append(_URI_PARAM_SEPARATOR + "{");
         sb.Append(GetParameterPart(_PARAM_DOC_ID));
         sb.Append(GetInDoubleQuotationMark(documentId.ToString()));
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_INDEX_VALUES));
         sb.Append("[");
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE_INDEX_LANVAVAN_JOURNAL_NUMBER));
         sb.Append(", " + GetInDoubleQuotationMark(value10014) + "]");
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_INDEX_VALUES));
         sb.Append("[");
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE_INDEX_FINANCIAL_TRANSACTION_STATUS));
         sb.Append(", " + value10019 + "]}");
         sb.Append(GetPartSessionIdAsUrlParam());
         return sb.ToString();
      }

      /// <summary>
      /// Writes a single "indexvalues" pair for index 10020, e.g. [\"10020\", 1] for value 1.
      /// </summary>
      public string GetUriSetDocumentIndex10020To(int documentId, int value)
      {
         StringBuilder sb = new StringBuilder(_uriSetup.BaseUri, 10);
         sb.Append(GetRequestDocumentSet());
         sb.Append(_URI_PARAM_SEPARATOR + "{");
         sb.Append(GetParameterPart(_PARAM_DOC_ID));
         sb.Append(GetInDoubleQuotationMark(documentId.ToString()));
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_INDEX_VALUES));
         sb.Append("[");
         sb.Append(GetInDoubleQuotationMark(_PARAM_VALUE_INDEX_READY_TO_TRANSFER_TO_LANVAVAN));
         sb.Append(", " + value + "]}");
         sb.Append(GetPartSessionIdAsUrlParam());
         return sb.ToString();
      }


      /// <summary>
      /// Unlike the other builders, AppendLine puts line breaks into the URI string itself, one
      /// after "/?" and several inside the JSON body; "client" is always sent as an empty string.
      /// </summary>
      public string GetUriSetLookup(INumberNameDescriptionObject[] lookupDataToSet, int lookupId)
      {
         StringBuilder sb = new StringBuilder(_uriSetup.BaseUri, 10);
         sb.Append(_REQUEST_LOOKUP + _REQUEST_SET);
         sb.Append(_URI_PARAM_SEPARATOR);
         sb.AppendLine();
         sb.AppendLine("{");
         sb.Append(GetInDoubleQuotationMark("importdata"));
         sb.AppendLine(":[");
         sb.Append(GetUriPartLookupDataToSet(lookupDataToSet));
         sb.AppendLine("],");
         sb.AppendLine(GetInDoubleQuotationMark("lookupid") + ": " + lookupId + ",");
         sb.Append(GetInDoubleQuotationMark("client") + ": \"\"}");
         sb.Append(GetPartSessionIdAsUrlParam());
         return sb.ToString();
      }

      private string GetUriPartLookupDataToSet(INumberNameDescriptionObject[] lookupData)
      {
         var sb = new StringBuilder(lookupData.Length * 3);
         // A null array throws NullReferenceException; an empty one writes no rows.
         var last = lookupData.Length - 1;
         // Writes one row per entry of lookupData: its number and, as long name, its name; the
         // short name stays empty.
         for (int i = 0; i <= last; i++)
         {
            sb.AppendLine("{");
            sb.AppendLine(GetInDoubleQuotationMark("Nummer") + ": " + GetInDoubleQuotationMark(lookupData[i].Number) + ",");
            sb.AppendLine(GetInDoubleQuotationMark("Langbezeichnung") + ": " + GetInDoubleQuotationMark(lookupData[i].Name) + ",");
            sb.AppendLine(GetInDoubleQuotationMark("Kurzbezeichnung") + ": " + GetInDoubleQuotationMark(string.Empty));
            // The last row closes without a comma so the array has no trailing separator; the rows
            // in between end with "},".
            if (i == last)
            {
               sb.Append("}");
            }
            else
            {
               sb.AppendLine("},");
            }
         }
         return sb.ToString();
      }



      private string GetRequestDocumentSet()
      {
         return _REQUEST_DOCUMENT + _REQUEST_SET;
      }

      /// <summary>
      /// Produces "productid": followed by ProductId exactly as stored, with no quotes added, then
      /// ,"clientname":"&lt;ClientName&gt;".
      /// </summary>
      private string GetParamPartProduktIdAndClientName()
      {
         var sb = new StringBuilder(GetParameterPart(_PARAM_PRODUCT_ID), 10);
         sb.Append(_uriSetup.ProductId);
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_CLIENT_NAME));
         sb.Append(GetInDoubleQuotationMark(_uriSetup.ClientName));
         return sb.ToString();
      }

      /// <summary>
      /// Returns BaseUri + request + "/?{"; the caller must append the closing "}" before the
      /// session suffix.
      /// </summary>
      private string GetUriBeginIncludeParameterStartToken(string request)
      {
         var sb = new StringBuilder(_uriSetup.BaseUri, 3);
         sb.Append(request);
         sb.Append(_URI_PARAM_SEPARATOR);
         sb.Append("{");
         return sb.ToString();
      }

      /// <summary>
      /// Prepends the "," that separates this pair from the one written before it.
      /// </summary>
      private string GetParameterPartIncludeParameterSeparatorOnBegin(string paramName)
      {
         return _PARAM_SEPARATOR + GetParameterPart(paramName);
      }

      /// <summary>
      /// Returns the quoted name followed by a colon, e.g. "count": for "count"; the value is
      /// appended by the caller.
      /// </summary>
      private string GetParameterPart(string paramName)
      {
         return GetInDoubleQuotationMark(paramName) + _PARAM_VALUE_SEPARATOR;
      }

      /// <summary>
      /// For startPos 0 and count 50 this gives BaseUri +
      /// "/searchresult/?{\"startpos\":0,\"count\":50}&amp;sessionid=" plus the session id.
      /// </summary>
      public string GetUriSearchResult(int startPos, int count)
      {
         var sb = new StringBuilder(GetUriBeginIncludeParameterStartToken(_REQUEST_SEARCH_RESULT), 6);
         sb.Append(GetParameterPart(_PARAM_STARTPOS));
         sb.Append(startPos);
         sb.Append(GetParameterPartIncludeParameterSeparatorOnBegin(_PARAM_COUNT));
         sb.Append(count);
         sb.Append("}");
         sb.Append(GetPartSessionIdAsUrlParam());
         return sb.ToString();
      }

      /// <summary>
      /// Adds the session id as the only query parameter, like the cookie form.
      /// </summary>
      public string GetUriLogout()
      {
         var sb = new StringBuilder(_uriSetup.BaseUri);
         sb.Append(_REQUEST_LOGOUT);
         sb.Append(_COOKIE_SESSION_ID + SessionId);
         return sb.ToString();
      }

      private string GetPartSessionIdAsCookie()
      {
         return _COOKIE_SESSION_ID + SessionId;
      }

      private string GetPartSessionIdAsUrlParam()
      {
         return _PARAM_SESSION_ID + SessionId;
      }


      /// <summary>
      /// Wraps the text in quotes without escaping quotes inside it; null yields "\"\"", since
      /// string concatenation treats null as empty.
      /// </summary>
      private string GetInDoubleQuotationMark(string @string)
      {
         return "\"" + @string + "\"";
      }
   }
}
