@echo off
rem Empties the program's temp folder and leaves the folder there.
if exist "%TEMP%\Waifu_Downloader" rd /s /q "%TEMP%\Waifu_Downloader"
md "%TEMP%\Waifu_Downloader"
