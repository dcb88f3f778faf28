using Daltemex.Media.DirectShow.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daltemex.Media.DirectShow
{
	/// <summary>
	/// Имеет свойство Count, являющееся числом объектов <see cref="TuningSpace"/>.<br />
	/// Позволяет перебрать все доступные на машине пространства настройки с помощью foreach.
	/// </summary>
	public sealed class SystemTuningSpaces : IEnumerable<TuningSpace>, IDisposable
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SystemTuningSpaces"/>
		/// </summary>
		public SystemTuningSpaces()
		{
			// Each instance owns this COM container and releases it in Dispose or the finalizer.
			_TuningSpaceContainer = (ITuningSpaceContainer)Activator.CreateInstance(Type.GetTypeFromCLSID(typeof(Internal.SystemTuningSpaces).GUID));
		}

		/// <summary>
		/// Releases the container even when Dispose is never called.
		/// </summary>
		~SystemTuningSpaces()
		{
			Dispose(false);
		}

		private ITuningSpaceContainer _TuningSpaceContainer;
		/// <summary>
		/// Получает количество объектов TuningSpace
		/// </summary>
		public int Count
		{
			get
			{
				// Works only before Dispose, which sets the container to null. Any HRESULT other
				// than S_OK becomes an exception.
				int hr = _TuningSpaceContainer.get_Count(out int count);
				if (hr != NativeMethods.S_OK)
				{
					throw DirectShowException.FromHResult(hr);
				}
				return count;
			}
		}

		/// <summary>
		/// Возвращает пространства настройки, созданыые для указанного <see cref="Guid"/>  клиентского интерфейса.
		/// </summary>
		/// <param name="clsid">Guid клиентского интерфейса</param>
		/// <exception cref="InvalidComObjectException"></exception>
		/// <returns>Список <see cref="TuningSpace"/></returns>
		public static IEnumerable<TuningSpace> TuningSpacesForCLSID(Guid clsid)
		{
			var container = new Internal.SystemTuningSpaces() as ITuningSpaceContainer;
			container.TuningSpacesForCLSID(clsid.ToString(), out ITuningSpaces tuningSpaces);
			IEnumTuningSpaces tuneSpaceEnum = null;
			try
			{
				tuningSpaces.get_EnumTuningSpaces(out tuneSpaceEnum);
				// ToList reads every item before the finally block releases the enumerator. A lazy
				// sequence would be read after the release.
				return EnumerateTuneSpaces(tuneSpaceEnum).Select(GetTuneSpace).ToList();
			}
			finally
			{
				if (tuneSpaceEnum != null)
				{
					Marshal.ReleaseComObject(tuneSpaceEnum);
				}
			}
		}

		/// <summary>
		/// Возвращает пространства настройки с указанным именем
		/// </summary>
		/// <param name="name">Требуемое имя</param>
		/// <exception cref="InvalidComObjectException"></exception>
		/// <returns>Список <see cref="TuningSpace"/></returns>
		public static IEnumerable<TuningSpace> TuningSpacesForName(string name)
		{
			var container = new Internal.SystemTuningSpaces() as ITuningSpaceContainer;
			container.TuningSpacesForName(name, out ITuningSpaces tuningSpaces);
			IEnumTuningSpaces tuneSpaceEnum = null;
			try
			{
				tuningSpaces.get_EnumTuningSpaces(out tuneSpaceEnum);
				return EnumerateTuneSpaces(tuneSpaceEnum).Select(GetTuneSpace).ToList();
			}
			finally
			{
				if (tuneSpaceEnum != null)
				{
					Marshal.ReleaseComObject(tuneSpaceEnum);
				}
			}
		}

		/// <summary>
		/// Возвращает перечислитель
		/// </summary>
		/// <exception cref="COMException"></exception>
		public IEnumerator<TuningSpace> GetEnumerator()
		{
			_TuningSpaceContainer.get_EnumTuningSpaces(out IEnumTuningSpaces enumTuningSpaces);
			// The returned enumerator takes ownership of the COM enumerator and releases it when
			// it is disposed, as foreach does.
			return new TuningSpacesEnum(enumTuningSpaces);
		}

		/// <summary>
		/// Возвращает перечислитель
		/// </summary>
		/// <exception cref="COMException"></exception>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private static IEnumerable<ITuningSpace> EnumerateTuneSpaces(IEnumTuningSpaces tuneEnum)
		{
			// Rewinds first, so all spaces are listed whatever position the enumerator was at.
			tuneEnum.Reset();
			var spaces = new ITuningSpace[1];
			// Fetches one item at a time. Any result other than S_OK, including the end-of-list
			// code, stops the loop.
			while (tuneEnum.Next(1, spaces, IntPtr.Zero) == NativeMethods.S_OK)
			{
				// A null item also ends the sequence instead of being returned.
				if (spaces[0] == null)
				{
					yield break;
				}
				yield return spaces[0];
			}
		}

		private static TuningSpace GetTuneSpace(ITuningSpace tuneSpace)
		{
			// Digital cable is tested before ATSC, so the more specific wrapper wins when both
			// interfaces are supported. Every other space gets a plain TuningSpace.
			if (tuneSpace is IDigitalCableTuningSpace dctTuneSpace)
			{
				return new DigitalCableTuningSpace(dctTuneSpace);
			}
			if (tuneSpace is IATSCTuningSpace atscTuneSpace)
			{
				return new ATSCTuningSpace(atscTuneSpace);
			}
			return new TuningSpace(tuneSpace);
		}

		#region IDisposable
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Both paths release the container. Nulling the field makes a second call do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			ITuningSpaceContainer tmp = _TuningSpaceContainer;
			if (tmp != null)
			{
				Marshal.ReleaseComObject(tmp);
			}
			_TuningSpaceContainer = null;
		}

		private sealed class TuningSpacesEnum : IEnumerator<TuningSpace>
		{
			/// <summary>
			/// Пространство настройки
			/// </summary>
			public TuningSpace Current { get; private set; }

			private IEnumTuningSpaces _EnumTuningSpaces;
			/// <summary>
			/// Инициализирует новый экземпляр класса <see cref="TuningSpacesEnum"/>
			/// </summary>
			/// <param name="enumTuningSpaces"></param>
			public TuningSpacesEnum(IEnumTuningSpaces enumTuningSpaces)
			{
				_EnumTuningSpaces = enumTuningSpaces;
			}

			/// <summary>
			/// Освобождает ресурсы
			/// </summary>
			public void Dispose()
			{
				IEnumTuningSpaces tmp = _EnumTuningSpaces;
				if (tmp != null)
				{
					Marshal.ReleaseComObject(tmp);
				}
				_EnumTuningSpaces = null;
			}

			/// <summary>
			/// Увеличивает компонент указателя текущей позиции в перечислении
			/// </summary>
			/// <returns>true если указатель успешно увеличен на следующий элемент, и false если достигнут конец перечисления</returns>
			/// <exception cref="InvalidComObjectException"></exception>
			public bool MoveNext()
			{
				var spaces = new ITuningSpace[1];
				// Follows the same stop rule as EnumerateTuneSpaces. After false, Current keeps
				// the last item.
				if (_EnumTuningSpaces.Next(1, spaces, IntPtr.Zero) == NativeMethods.S_OK && spaces[0] != null)
				{
					Current = GetTuneSpace(spaces[0]);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Устанавливает перечислитель в его исходное положение, которое находится перед первым элементом в коллекции.
			/// </summary>
			public void Reset()
			{
				_EnumTuningSpaces.Reset();
			}

			/// <summary>
			/// Пространство настройки
			/// </summary>
			object System.Collections.IEnumerator.Current => Current;

		}
		#endregion
	}
}
