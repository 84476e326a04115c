#!/usr/bin/env bash
# Starts the client on this machine: builds it, packs the stand-in game library as
# run/res/assembly-csharp.ab, starts the router stand-in on 127.0.0.1:8090 (syscfg Router) and runs the
# example, which does Unity's part. The log goes to the console.
set -e
cd "$(dirname "$0")"
dotnet build example/Example.csproj -nologo -v q
bin=example/bin/Debug/net48
mkdir -p run/res
cp "$bin/Assembly-CSharp.dll" run/res/assembly-csharp.ab
mono "$bin/Router.exe" 8090 &
router=$!
trap 'kill $router' EXIT
sleep 1
mono "$bin/Example.exe" src/Assets run
