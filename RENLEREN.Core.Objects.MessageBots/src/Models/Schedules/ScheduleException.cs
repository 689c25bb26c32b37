/*
 * Exception for invalid schedule repeat settings, built through internal factory methods that each
 * fill in a Portuguese message; the constructor is protected, so only these methods or subclasses
 * create one.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules
{
    public class ScheduleException : InvalidOperationException
    {
        protected ScheduleException(string message)
            : base(message)
        {

        }

        internal static ScheduleException InvalidRepeat_NoInterval()
        {
            return new ScheduleException("Configuração de repetição inválida: Intervalo não informado.");
        }

        /// <summary>
        /// Used by every Schedule.RepeatBy method when the interval is below its minimum: 10 for
        /// seconds, 1 for the other kinds.
        /// </summary>
        internal static ScheduleException InvalidRepeat_InvalidInterval(short interval)
        {
            return new ScheduleException($"Configuração de repetição inválida: Intervalo inválido ({interval}).");
        }

        internal static ScheduleException InvalidRepeat_NoWeekDay()
        {
            return new ScheduleException("Configuração de repetição inválida: Nenhum dia da semana informado.");
        }

        internal static ScheduleException InvalidRepeat_NoMonthDay()
        {
            return new ScheduleException("Configuração de repetição inválida: Dia do mês não informado.");
        }

        internal static ScheduleException InvalidRepeat_InvalidMonthDay(int day)
        {
            return new ScheduleException($"Configuração de repetição inválida: {day} não é um dia do mês válido.");
        }
    }
}
