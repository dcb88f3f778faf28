using System.Runtime.CompilerServices;

// 092's relationship dialog moves through the history of 059's ItemReferenceViewModel (SelectFromHistory).
[assembly: InternalsVisibleTo("Daltemex.Controls.RelationshipLookup")]
