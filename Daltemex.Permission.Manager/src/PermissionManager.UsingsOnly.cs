using System.Windows;
using System.Windows.Controls;

using Infralution.Localization.Wpf;

using Daltemex.Data;
using Daltemex.BackboneShared;
using Daltemex.Controls;
using Daltemex.Common.Backbone;

namespace Daltemex.Permission.Manager
{
}
