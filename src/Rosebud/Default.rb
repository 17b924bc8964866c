<?xml version="1.0" encoding="utf-8"?>
<!--
  Rosebud-Konfiguration: jeder command-Eintrag ist ein SMS-Befehl.
  cmd="-" ist eine Überschrift; {pwd} wird durch das Passwort ersetzt;
  {Name:num.min-max:Werte} und {Name:txt.min-max:A|B} fragen Parameter ab.
-->
<rosebud name="Standardgerät">
  <command name="Abfragen" cmd="-" />
  <command name="Status" cmd="{pwd}STATUS" info="Fragt den Status des Geräts ab." />
  <command name="Position" cmd="{pwd}GPS" />
  <command name="Einstellen" cmd="-" />
  <command name="Intervall" cmd="{pwd}INT{Minuten:num.1-60}" info="Meldeintervall in Minuten (1-60)." />
  <command name="Modus" cmd="{pwd}MODE{Modus:txt:AN|AUS|AUTO}" info="Schaltet den Betriebsmodus." />
</rosebud>
