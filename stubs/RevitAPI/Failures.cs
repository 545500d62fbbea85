// Stand-in for Revit's API (Autodesk.Revit.DB failure handling): the types a failures preprocessor
// works with. Failures are raised by Revit's own checks, which the stand-in does not run.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult { Continue, ProceedWithRollBack, ProceedWithCommit, WaitForUserInput }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public class FailureDefinitionId
    {
        readonly Guid guid;
        public FailureDefinitionId(Guid guid) { this.guid = guid; }
        public Guid Guid => guid;
        public override bool Equals(object o) => o is FailureDefinitionId f && f.guid == guid;
        public override int GetHashCode() => guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    public static class BuiltInFailures
    {
        public static class RoomFailures
        {
            public static FailureDefinitionId RoomNotEnclosed { get; } = new FailureDefinitionId(new Guid("ce3275c6-1c51-402e-8de3-df3a3d566f5c"));
        }
    }

    public class FailureMessageAccessor
    {
        readonly FailureDefinitionId id;
        readonly FailureSeverity severity;
        public FailureMessageAccessor(FailureDefinitionId id, FailureSeverity severity) { this.id = id; this.severity = severity; }
        public FailureDefinitionId GetFailureDefinitionId() => id;
        public FailureSeverity GetSeverity() => severity;
    }

    public class FailuresAccessor
    {
        readonly List<FailureMessageAccessor> messages;
        /// <summary>
        /// Callers can build this from any messages; in Revit the accessor comes only from failure
        /// processing.
        /// </summary>
        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages) { this.messages = new List<FailureMessageAccessor>(messages); }
        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>(messages);
        /// <summary>
        /// Any message is removed, errors included; Revit's DeleteWarning throws for a message that
        /// is not a warning.
        /// </summary>
        public void DeleteWarning(FailureMessageAccessor message) => messages.Remove(message);
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }
}
