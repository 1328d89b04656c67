@echo off
yt-dlp -U
